namespace OfficeSuite.TagManager
{
    /// <summary>
    /// Marks a product's tag manager configuration, the data contract that its store keeps.
    /// </summary>
    public interface ITagManagerConfiguration
    {
    }
}

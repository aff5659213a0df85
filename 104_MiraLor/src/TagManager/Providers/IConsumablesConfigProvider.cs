namespace MiraLor.TagManager.Providers
{
    /// <summary>
    /// Marks the remote-settings provider that the consumables' settings are read from; the PDF editor
    /// registers its provider under it.
    /// </summary>
    public interface IConsumablesConfigProvider
    {
    }
}

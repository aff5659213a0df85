namespace OfficeSuite.Ipc
{
    /// <summary>
    /// Base of every service contract that <see cref="ServiceManager"/> hosts over named pipes.
    /// </summary>
    public interface IService
    {
    }
}

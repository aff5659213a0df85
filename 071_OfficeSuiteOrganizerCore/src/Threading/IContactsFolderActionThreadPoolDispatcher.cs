namespace OfficeSuite.Organizer.Core.Threading
{
    /// <summary>
    /// The contacts account's own dispatcher for folder actions: they run one at a time, in the order they were posted.
    /// </summary>
    public interface IContactsFolderActionThreadPoolDispatcher : IThreadPoolDispatcher
    {
    }
}

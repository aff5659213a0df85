namespace OfficeSuite.Organizer.Core.Threading
{
    /// <summary>
    /// The dispatcher on which unread counts are worked out: one at a time, in the order they were posted.
    /// </summary>
    public interface IUnreadCountThreadPoolDispatcher : IThreadPoolDispatcher
    {
    }
}

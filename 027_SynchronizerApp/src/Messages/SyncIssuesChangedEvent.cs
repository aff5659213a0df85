/*
 * Message with no data. Empty returns a new instance on each read, not a shared one.
 */
namespace SynchronizerApp.Messages
{
    public class SyncIssuesChangedEvent
    {
        public static SyncIssuesChangedEvent Empty => new SyncIssuesChangedEvent();
    }
}

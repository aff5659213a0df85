/*
 * Message with no data. Empty builds a fresh instance on every access.
 */
namespace SynchronizerApp.Messages
{
    public class ReloadSyncIssuesEvent
    {
        public static ReloadSyncIssuesEvent Empty => new ReloadSyncIssuesEvent();
    }
}

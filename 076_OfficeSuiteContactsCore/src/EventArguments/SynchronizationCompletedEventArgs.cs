/*
 * Carries the previous and the new UTC sync times; either may be null.
 */
namespace OfficeSuite.Contacts.Core.EventArguments;

public class SynchronizationCompletedEventArgs : EventArgs
{
    public DateTime? PreviousSyncDateUtc { get; set; }
    public DateTime? SyncDateUtc { get; set; }
}

/*
 * Carries the previous and current UTC sync times published after a completed synchronization.
 */
namespace OfficeSuite.Calendar.Core.EventArguments;

public class SynchronizationCompletedEventArgs
{
    public DateTime? PreviousSyncDateUtc { get; init; }
    
    public DateTime? SyncDateUtc { get; init; }
}

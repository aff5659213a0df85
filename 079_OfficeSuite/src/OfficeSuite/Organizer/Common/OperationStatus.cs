/*
 * Activity states of an operation, with None being the zero default.
 */
namespace OfficeSuite.Organizer.Common;

public enum OperationStatus
{
    None,
    Idle,
    SyncingData,
    ServerBusy,
    Working,
    InProgress
}

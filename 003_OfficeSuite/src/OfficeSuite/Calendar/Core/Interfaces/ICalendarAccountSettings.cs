using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Interfaces;

/// <summary>
/// Calendar account settings abstraction.
/// </summary>
public interface ICalendarAccountSettings
{
    /// <summary>
    /// Gets or sets value indicating is account needs to be imported from local account.
    /// </summary>
    bool NeedsImportFromLocalAccount { get; set; }

    /// <summary>
    /// Gets or sets value indicating last synchronization utc date time.
    /// </summary>
    DateTime LastSyncDateTimeUTC { get; set; }

    /// <summary>
    /// Get current account email address
    /// </summary>
    string GetCurrentAccountEmailAddress();

    /// <summary>
    /// Gets a value indicating whether rootless events from root event folders should be synchronized in the a separate folder or not.
    /// </summary>
    bool SyncRootlessEventsSeparately { get; }

    /// <summary>
    /// Gets a value indicating whether overlapping occurrences are forbidden or not.
    /// </summary>
    bool OverlappingOccurrencesForbidden { get; }

    /// <summary>
    /// Gets a value indicating whether a recurrence id should convert to a zoned time instead of being stored just as offset. 
    /// Parsing this as offset leads to incorrect dates when a negative offset is used.
    /// </summary>
    bool ProposeNewTimeConvertRecurrenceIdToZonedTime { get; }

    /// <summary>
    /// Gets a value indicating whether a propose new time can toggle the IsAllDay property or not.
    /// </summary>
    bool ProposeNewTimeCanToggleAllDayProperty { get; }

    /// <summary>
    /// Gets a value indicating whether can add to calendar from inbox.
    /// </summary>
    bool CanAddToCalendarFromInbox { get; }

    /// <summary>
    /// Gets a value indicating whether an alert of event updated should be shown or not.
    /// </summary>
    bool ShowEventUpdatedInfoMessage { get; }

    /// <summary>
    /// Gets a value indicating whether for a recurring event all occurrences have the same same remote id as their root.
    /// </summary>
    bool RecurrenceChildrenHasSameRemoteIdAsRoot { get; }

    /// <summary>
    /// Gets a value indicating whether to add appointment header mail when forawrding an email.
    /// </summary>
    bool ForwardEventAddMailHeader { get; }
}

namespace OfficeSuite.Calendar.Core.ServiceInterfaces;

/// <summary>
/// Both operations take the event id, not an alarm id.
/// </summary>
public interface IAlarmsService
{
    /// <summary>
    /// (Temporarily) Dismiss the alarm for the event.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    void DismissAlarm(ulong eventId);

    /// <summary>
    /// Delays the alarm by a specified amount of time from the provided utc date time.
    /// </summary>
    /// <param name="eventId">Event identifier.</param>
    /// <param name="snoozeDuration">Snooze duration.</param>
    /// <param name="eventOccurrenceDateTime">UTC date time when alarm is triggered.</param>
    void SnoozeAlarm(ulong eventId, TimeSpan snoozeDuration, DateTime eventOccurrenceDateTime);
}

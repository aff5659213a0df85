namespace OfficeSuite.Organizer.Wpf.Helpers;

/// <summary>
/// An event's times as the time editor gives them: start and end as UTC ticks (for an all-day event the
/// dates' ticks, the end the day after the last), the time zone id of each (none for an all-day event) and
/// the all-day flag.
/// </summary>
public record TimeViewModelData(long StartUtc, long EndUtc, string StartTimeZoneId, string EndTimeZoneId, bool IsAllDay);

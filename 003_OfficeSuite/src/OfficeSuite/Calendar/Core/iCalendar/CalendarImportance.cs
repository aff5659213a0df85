namespace OfficeSuite.Calendar.Core.iCalendar
{
    /// <summary>
    /// The values of X-MICROSOFT-CDO-IMPORTANCE, as EventToCalNetAdapter writes them (0 low, 1 normal, 2 high).
    /// </summary>
    public enum CalendarImportance
    {
        Low = 0,
        Normal = 1,
        High = 2
    }

    /// <summary>
    /// PRIORITY values (RFC 5545: 1-4 high, 5 medium, 6-9 low) that an importance maps to when an event is read; both stay in
    /// the ranges that EventToCalNetAdapter writes back as the same importance.
    /// </summary>
    public enum EventPriority
    {
        MedioHigh = 3,
        Lowest = 9
    }
}

/*
 * Recurrence frequency, with None at 0 and Daily through Yearly numbered 1 to 4.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum RecurrenceType
    {
        None = 0,
        Daily,
        Weekly,
        Monthly,
        Yearly,
    }
}

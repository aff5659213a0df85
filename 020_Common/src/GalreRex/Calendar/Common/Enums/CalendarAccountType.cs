/*
 * Explicit values fix each kind's number; None (0) is the account settings default.
 */
namespace OfficeSuite.Calendar.Common.Enums;

public enum CalendarAccountType
{
    None = 0,
    CalDav = 1,
    Exchange = 2,
    Graph = 3,
    ActivesyncEmail = 4,
    Local = 10
}

/*
 * Availability kinds a timeline period can have, from free to no information.
 */
namespace OfficeSuite.Calendar.Controls.Timeline;


public enum TimelinePeriodType
{
    Free,
    Busy,
    Tentative,
    OutOfOffice,
    NoInformation,
}

/*
 * Daily recurrence, adding nothing to the interval inherited from IntervalPattern.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Data.Recurrences;

public class DailyPattern : IntervalPattern
{
}

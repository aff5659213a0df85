/*
 * Returns the stored host data entries that match a calendar host string.
 */
using OfficeSuite.Calendar.Common.DataTransfer;

namespace OfficeSuite.Calendar.Core.Interfaces;

public interface ICalendarHostDataService
{
    IEnumerable<CalendarHostData> GetHostDataMatches(string calendarHost);
}

/*
 * Alarm-updated event data, extended with the Account the updated alarms belong to.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages
{
    public class CalendarAlarmsUpdatedAction : CalendarAlarmsUpdatedEventArgs
    {
        public Account Account { get; set; }
    }
}

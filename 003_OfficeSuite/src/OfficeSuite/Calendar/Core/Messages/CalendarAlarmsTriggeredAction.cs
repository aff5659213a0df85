/*
 * Alarm-triggered event data, extended with the Account the triggered alarms belong to.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages
{
    public class CalendarAlarmsTriggeredAction : CalendarAlarmsEventArgs
    {
        public Account Account { get; set; }
    }
}

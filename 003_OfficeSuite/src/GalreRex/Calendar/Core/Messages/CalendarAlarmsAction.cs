/*
 * Alarm event arguments extended with the account the alarms belong to.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages
{
    public class CalendarAlarmsAction : CalendarAlarmsEventArgs
    {
        public Account Account { get; set; }
    }
}

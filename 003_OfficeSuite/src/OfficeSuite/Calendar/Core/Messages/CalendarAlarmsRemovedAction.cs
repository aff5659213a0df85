/*
 * Alarm-removed event data, extended with the Account the removed alarms belong to.
 */
using OfficeSuite.Calendar.Core.EventArguments;
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Calendar.Core.Messages;

public class CalendarAlarmsRemovedAction : CalendarAlarmsRemovedEventArgs
{
    public Account Account { get; set; }
}

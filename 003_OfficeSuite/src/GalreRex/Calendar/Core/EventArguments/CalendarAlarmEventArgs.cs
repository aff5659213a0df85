/*
 * Event argument carrying a settable CalendarAlarm to handlers.
 */
using System;
using OfficeSuite.Calendar.Domain;

namespace OfficeSuite.Calendar.Core.EventArguments
{
    public class CalendarAlarmEventArgs : EventArgs
    {
        public CalendarAlarm Alarm { get; set; }
    }
}

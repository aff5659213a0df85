/*
 * Mutable holder that lets a calendar alarm travel together with its reminder cache item.
 */
using OfficeSuite.Calendar.Common.DataTransfer;

namespace OfficeSuite.Calendar.Core.Models
{
    internal class CalendarAlarmContext
    {
        public CalendarAlarm Alarm { get; set; }
        public CalendarReminderCacheItem ReminderCacheItem { get; set; }

        public CalendarAlarmContext()
        {
        }
    }
}

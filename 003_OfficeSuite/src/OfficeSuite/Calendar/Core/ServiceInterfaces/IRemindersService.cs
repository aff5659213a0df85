/*
 * Declares reminder handling for stored events. It can calculate reminders for a whole dataset or
 * recalculate them for a single event entity. It can also read the reminder metadata of a dataset
 * or update a given set of that metadata.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using Entities = OfficeSuite.Calendar.Storage.Entities;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    public interface IRemindersService
    {
        void CalculateReminders(EventDataset dataset);
        void RecalculateReminders(Entities.CalendarEvent calendarEvent);
        IEnumerable<CalendarEventReminderMetadata> GetReminderMetadatas(EventDataset dataset);
        IEnumerable<CalendarEventReminderMetadata> UpdateReminderMetadatas(IEnumerable<CalendarEventReminderMetadata> reminderMetadatas);
    }
}

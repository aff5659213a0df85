using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Repositories;
using OfficeSuite.Calendar.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    public interface ICalendarAccountDbContext : IDataContext
    {
        IAppointmentLightRepository AppointmentsLight { get; }
        ICalendarAttendeeRepository Attendees { get; }
        ICalendarReminderRepository Reminders { get; }
        ICalendarEventRepository Events { get; }
        IFolderRepository Folders { get; }
        ICalendarEventReminderMetadataRepository ReminderMetadatas { get; }
        IOperationQueueRepository OperationQueue { get; }

        void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql);
        IReadOnlyList<CalendarAlarmIdentifier> GetCalendarAlarmIdentifiersForEventsWithNextReminderInThePast();
        /// <summary>
        /// Each pair joins a reminder metadata row to its calendar event. A list of pairs, unlike a
        /// dictionary, lets the same metadata key appear more than once.
        /// </summary>
        IReadOnlyList<KeyValuePair<CalendarEventReminderMetadata, CalendarEvent>> GetEventsWithLastReminderNextReminderOrSnoozed();
    }
}

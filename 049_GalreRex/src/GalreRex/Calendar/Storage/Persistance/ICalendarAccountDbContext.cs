using GalreRex.Calendar.Common.DataTransfer;
using GalreRex.Calendar.Storage.Entities;
using GalreRex.Calendar.Storage.Repositories;
using GalreRex.Calendar.Storage.RepositoryInterfaces;
using GalreRex.Organizer.Data;
using System.Collections.Generic;

namespace GalreRex.Calendar.Storage.Persistance
{
    /// <summary>
    /// Data context for one calendar account; each property reaches one repository over the
    /// account's stored tables.
    /// </summary>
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
        /// Each pair ties reminder metadata to the event it belongs to.
        /// </summary>
        IReadOnlyList<KeyValuePair<CalendarEventReminderMetadata, CalendarEvent>> GetEventsWithLastReminderNextReminderOrSnoozed();
    }
}

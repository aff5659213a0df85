using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using System.Data;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Calendar.Storage.Repositories;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.RepositoryInterfaces;
using OfficeSuite.Calendar.Common.DataTransfer;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    internal class CalendarAccountDbContext : DataContext, ICalendarAccountDbContext
    {
        private readonly Account account;
        private readonly IAccountEmailAddressService accountEmailAddressService;
        private readonly ILogger logger;

        public CalendarAccountDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions,
            Account account, IAccountEmailAddressService accountEmailAddressService, ILogger logger, IEnumerable<IDbFunction> functions)
            : base(dataSource, dataConnectionOptions, logger, functions) {
            
            this.account = account;
            this.accountEmailAddressService = accountEmailAddressService;
            this.logger = logger;

            AppointmentsLight = new AppointmentLightRepository(this, account, accountEmailAddressService);

            // Like most repositories here, this one uses the default command timeout and throws on
            // parsing errors and missing entities. AppointmentLightRepository and FolderRepository
            // receive no options.
            CalendarAttendeeRepository attendeeRepository = new CalendarAttendeeRepository(this, DataRepositoryOptions.DefaultCommandTimeout
                                                                                            | DataRepositoryOptions.ThrowExceptionOnParsingError
                                                                                            | DataRepositoryOptions.ThrowExceptionOnMissingEntity);

            CalendarReminderRepository reminderRepository = new CalendarReminderRepository(this, DataRepositoryOptions.DefaultCommandTimeout
                                                                                           | DataRepositoryOptions.ThrowExceptionOnParsingError
                                                                                           | DataRepositoryOptions.ThrowExceptionOnMissingEntity);

            // Receives the same attendee and reminder instances that are exposed below as
            // Attendees and Reminders, so reads through either path use the same objects.
            CalendarEventRepository eventRepository = new CalendarEventRepository(this, account, attendeeRepository, reminderRepository, accountEmailAddressService,
                                                                             DataRepositoryOptions.DefaultCommandTimeout
                                                                             | DataRepositoryOptions.ThrowExceptionOnParsingError
                                                                             | DataRepositoryOptions.ThrowExceptionOnMissingEntity);

            FolderRepository folderRepository = new FolderRepository(this);

            CalendarEventReminderMetadataRepository reminderMetadataRepository = new CalendarEventReminderMetadataRepository(this,
                DataRepositoryOptions.DefaultCommandTimeout
                | DataRepositoryOptions.ThrowExceptionOnParsingError
                | DataRepositoryOptions.ThrowExceptionOnMissingEntity);

            Attendees = attendeeRepository;
            Reminders = reminderRepository;
            Events = eventRepository;
            Folders = folderRepository;
            ReminderMetadatas = reminderMetadataRepository;

            OperationQueue = new OperationQueueRepository(this, DataRepositoryOptions.DefaultCommandTimeout
                                                                | DataRepositoryOptions.ThrowExceptionOnParsingError
                                                                | DataRepositoryOptions.ThrowExceptionOnMissingEntity);
        }
        public IAppointmentLightRepository AppointmentsLight { get; }
        public ICalendarAttendeeRepository Attendees { get; }
        public ICalendarReminderRepository Reminders { get; }
        public ICalendarEventRepository Events { get; }
        public IFolderRepository Folders { get; }
        public ICalendarEventReminderMetadataRepository ReminderMetadatas { get; }
        public IOperationQueueRepository OperationQueue { get; }

        /// <summary>
        /// A null or empty argument throws ArgumentNullException before any SQL runs.
        /// </summary>
        public void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql)
        {
            if (string.IsNullOrEmpty(pragmaBeforeSql))
            {
                throw new ArgumentNullException(nameof(pragmaBeforeSql));
            }

            if (string.IsNullOrEmpty(sqlMigration))
            {
                throw new ArgumentNullException(nameof(sqlMigration));
            }

            if (string.IsNullOrEmpty(pragmaAfterSql))
            {
                throw new ArgumentNullException(nameof(pragmaAfterSql));
            }

            WriteNoTransaction(executionContext =>
            {
                using (var beforeCommand = CreateCommand(executionContext, pragmaBeforeSql))
                {
                    executionContext.ExecuteNonQuery(beforeCommand);
                }
            });

            try
            {
                Write(executionContext =>
                {
                    using (var command = CreateCommand(executionContext, sqlMigration))
                    {
                        executionContext.ExecuteNonQuery(command);
                    }
                });
            }
            finally
            {
                WriteNoTransaction(executionContext =>
                {
                    using (var afterCommand = CreateCommand(executionContext, pragmaAfterSql))
                    {
                        executionContext.ExecuteNonQuery(afterCommand);
                    }
                });
            }
        }

        /// <summary>
        /// Returns an identifier for every event whose next reminder is already due by the current
        /// UTC time.
        /// </summary>
        public IReadOnlyList<CalendarAlarmIdentifier> GetCalendarAlarmIdentifiersForEventsWithNextReminderInThePast()
        {
            // Starts empty, so when no reminder is due the method returns an empty list without
            // querying Events.
            IReadOnlyList<CalendarEvent> calendarEvents = new List<CalendarEvent>();

            // Compared as UTC ticks, so the reminder metadata is expected in the same unit.
            var dateTimeUtcNowTicks = DateTime.UtcNow.Ticks;
            var calendarEventIds = ReminderMetadatas.FindEventIdsWithNextReminderBeforeTicks(dateTimeUtcNowTicks);
            if (calendarEventIds.Count > 0)
            {
                // Loads only the three columns that the identifiers need, not whole events.
                calendarEvents = Events.FindPartial(calendarEventIds, [
                    CalendarEventColumn.Id,
                    CalendarEventColumn.ComponentIdentifier,
                    CalendarEventColumn.FolderId]);
            }

            // Ids for which FindPartial returns no event simply produce no identifier.
            return calendarEvents.Select(e => new CalendarAlarmIdentifier(e.ComponentIdentifier, e.FolderId ,e.Id)).ToList();
        }

        /// <summary>
        /// Pairs each reminder metadata entry with its event, matched on identical Id values.
        /// </summary>
        public IReadOnlyList<KeyValuePair<CalendarEventReminderMetadata, CalendarEvent>> GetEventsWithLastReminderNextReminderOrSnoozed()
        {
            var result = new List<KeyValuePair<CalendarEventReminderMetadata, CalendarEvent>>();
            var metadatas = ReminderMetadatas.GetMetadatasWithReminders();
            if (metadatas.Count > 0)
            {
                var eventIds = metadatas.Select(x => x.Id).ToList();
                // Events are loaded in one batch for all metadata ids. If a metadata entry has no
                // matching event, it is left out of the result.
                var events = Events.Find(eventIds).ToList();
                foreach (var @event in events)
                {
                    // A linear scan for each event: with 100 events and 100 metadata entries, this
                    // makes up to 10,000 comparisons.
                    var metadata = metadatas.FirstOrDefault(m => m.Id == @event.Id);
                    if (metadata != null)
                    {
                        result.Add(new KeyValuePair<CalendarEventReminderMetadata, CalendarEvent>(metadata, @event));
                    }
                }
            }

            return result;
        }
    }
}

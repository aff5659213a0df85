/*
 * Per-account index store, with one IndexEntity repository for each of five indexed parts of an
 * event: summary, description, location, organizer and attendees. The constructor attaches a
 * second data source before building the repositories. Deletion is split: DeleteEventContent
 * clears four indexes, and DeleteAttendeeContent clears the attendee index on its own.
 * ExecuteGetIdsCommand runs a caller-supplied SQL query and maps its first column to ListItemId
 * values for this account.
 */
using OfficeSuite.Calendar.Storage.Repositories;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Framework;
using System.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    /// <summary>
    /// Empty subclasses give each index its own type, so the generic repository interface can be
    /// typed per index.
    /// </summary>
    public class CalendarEventSummaryIndex : IndexEntity;
    public class CalendarEventDescriptionIndex : IndexEntity;
    public class CalendarEventLocationIndex : IndexEntity;
    public class CalendarEventOrganizerIndex : IndexEntity;
    public class CalendarEventAttendeeIndex : IndexEntity;

    public class CalendarAccountIndexDbContext : DataContext, ICalendarAccountIndexDbContext
    {
        private readonly Account account;
        private readonly ILogger logger;

        public CalendarAccountIndexDbContext(IDataSource dataSource, DataConnectionOptions dataConnectionOptions, Account account, ILogger logger, IDataSource dataSourceToAttach, IEnumerable<IDbFunction> functions) : base(dataSource, dataConnectionOptions, logger, functions)
        {
            // Attached before any repository is created, so queries can reach the second source
            // from the start.
            Attach(dataSourceToAttach);
            
            SummaryIndexes = new CalendarEventSummaryIndexRepository(this);
            DescriptionIndexes = new CalendarEventDescriptionIndexRepository(this);
            LocationIndexes = new CalendarEventLocationIndexRepository(this);
            OrganizerIndexes = new CalendarEventOrganizerIndexRepository(this);
            AttendeeIndexes = new CalendarEventAttendeeIndexRepository(this);

            this.account = account;
            this.logger = logger;
        }

        public IIndexEntityRepository<CalendarEventSummaryIndex> SummaryIndexes { get; }
        public IIndexEntityRepository<CalendarEventDescriptionIndex> DescriptionIndexes { get; }
        public IIndexEntityRepository<CalendarEventLocationIndex> LocationIndexes { get; }
        public IIndexEntityRepository<CalendarEventOrganizerIndex> OrganizerIndexes { get; }
        public IIndexEntityRepository<CalendarEventAttendeeIndex> AttendeeIndexes { get; }

        /// <summary>
        /// Ids come from the summary index only. An event with entries in other indexes but none in
        /// the summary index is not listed.
        /// </summary>
        public IReadOnlyList<ulong> GetIndexedIds()
        {
            return SummaryIndexes.GetAllIds();
        }

        /// <summary>
        /// The attendee index is left alone here; DeleteAttendeeContent clears it separately.
        /// </summary>
        public void DeleteEventContent(ulong eventId)
        {
            SummaryIndexes.Delete(new[] { eventId });
            DescriptionIndexes.Delete(new[] { eventId });
            LocationIndexes.Delete(new[] { eventId });
            OrganizerIndexes.Delete(new[] { eventId });
        }

        public void DeleteAttendeeContent(ulong eventId)
        {
            AttendeeIndexes.Delete(new[] { eventId });
        }

        /// <summary>
        /// The query must return an integer id in column 0. The HashSet removes duplicates, so two
        /// rows with id 7 produce a single ListItemId.
        /// </summary>
        public HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand, Func<Account, ulong, ListItemId> accountItemFactory)
        {
            return Read(executionContext =>
            {
                var listItemIds = new HashSet<ListItemId>();
                using (var command = CreateCommand(executionContext, sqlCommand))
                {
                    using (var reader = executionContext.ExecuteReader(command))
                    {
                        while (reader.Read())
                        {
                            // Read as a signed 64-bit value and cast unchecked, so a stored -1
                            // becomes 18446744073709551615.
                            var collectionId = (ulong)reader.GetInt64(0);
                            var listItemId = accountItemFactory(account, collectionId);
                            listItemIds.Add(listItemId);
                        }
                    }
                }

                return listItemIds;
            });
        }
    }
}

/*
 * Declares the search-index context: five typed index repositories, one per event text field, and
 * bulk helpers that list indexed event ids or remove an event's indexed content.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    public interface ICalendarAccountIndexDbContext : IDataContext
    {
        IIndexEntityRepository<CalendarEventSummaryIndex> SummaryIndexes { get; }
        IIndexEntityRepository<CalendarEventDescriptionIndex> DescriptionIndexes { get; }
        IIndexEntityRepository<CalendarEventLocationIndex> LocationIndexes { get; }
        IIndexEntityRepository<CalendarEventOrganizerIndex> OrganizerIndexes { get; }
        IIndexEntityRepository<CalendarEventAttendeeIndex> AttendeeIndexes { get; }

        IReadOnlyList<ulong> GetIndexedIds();
        void DeleteEventContent(ulong eventId);
        void DeleteAttendeeContent(ulong eventId);
        /// <summary>
        /// The caller supplies the SQL text. The factory turns each Account and ulong id into a
        /// ListItemId. Because the result is a HashSet, duplicate ids appear once.
        /// </summary>
        HashSet<ListItemId> ExecuteGetIdsCommand(string sqlCommand, Func<Account, ulong, ListItemId> accountItemFactory);
    }
}

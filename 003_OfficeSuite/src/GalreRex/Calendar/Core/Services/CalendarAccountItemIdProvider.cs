/*
 * Looks up one stored calendar event by its local id and pairs that id with the event's remote id,
 * reading only those two columns from the account database.
 */
using System.Collections.Generic;
using System.Linq;

using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Persistance;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Calendar.Core.Services;

internal class CalendarAccountItemIdProvider : IAccountRemoteItemIdMapProvider
{
    /// <summary>
    /// This column list is shared by every call and limits the partial read to the Id and RemoteId
    /// columns.
    /// </summary>
    private static readonly IReadOnlyList<CalendarEventColumn> readColumns = new List<CalendarEventColumn>() { CalendarEventColumn.Id, CalendarEventColumn.RemoteId };
    private readonly ICalendarAccountDbContext dbContext;

    public CalendarAccountItemIdProvider(ICalendarAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    /// <summary>
    /// Returns null when no event with the given id is found, so callers must check for null.
    /// </summary>
    public RemoteItemIdMap GetRemoteItemIdMap(ulong id)
    {
        RemoteItemIdMap remoteItemIdMap = null;

        var calendarEvent = dbContext.Events.FindPartial(new List<ulong>() { id }, readColumns).FirstOrDefault();
        if (calendarEvent is not null)
        {
            remoteItemIdMap = new RemoteItemIdMap(calendarEvent.Id, calendarEvent.RemoteId);
        }

        return remoteItemIdMap;
    }
}

/*
 * Reads light appointment rows for one account from the calendar SQLite store in two forms:
 * AppointmentLight records keyed by list item id, and arrays of sort-key values for list ordering.
 * The constructor builds one base SELECT limited to the current account's own attendee row and to
 * events without sync-flag bit 4. GetAppointmentsData extends that SELECT with an id list, and
 * ReadData maps its columns by position. GetAppointments instead asks BuildSortPropertiesString
 * for a column list, and ReadSortProperties walks the same list, so the two must agree on how many
 * columns each sort property uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Domain;
using System.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Framework;
using System.Text;
using OfficeSuite.Calendar.Storage.RepositoryInterfaces;
using OfficeSuite.Calendar.Storage.Utils;

namespace OfficeSuite.Calendar.Storage.Repositories;

internal class AppointmentLightRepository : BaseDataRepository, IAppointmentLightRepository
{
    /// <summary>
    /// Built once in the constructor, so GetAppointmentsData keeps the email address current at
    /// construction, while GetAppointments reads the address again on every call.
    /// </summary>
    private readonly string selectQueryString;
    private readonly Account account;
    private readonly IAccountEmailAddressService accountEmailAddressService;

    public AppointmentLightRepository(DataContext dataContext, Account account, IAccountEmailAddressService accountEmailAddressService) : base(dataContext, true)
    {
        this.account = account;
        this.accountEmailAddressService = accountEmailAddressService;
        // The address is escaped before it is placed inside the 'mailto:' literal. The LEFT JOIN
        // keeps events that have no matching attendee, and then ParticipationStatus and Role are
        // null. The CASE gives IsReadOnly false only when every folder bit test passes: Local or
        // privilege bit 4, resource type bit 2 set with bits 8 and 4 clear, component bit 1 set,
        // and folder flag bits 2 and 4 clear.
        selectQueryString = @$"--  SQLite.Classic SQLite
--DECLARE @Address NVarChar(36) -- String
--SET     @Address = 'mailto:{EscapeSqlText(accountEmailAddressService.GetCurrentAccountEmailAddress())}'

SELECT
    [app].[Id],
    [app].[Summary],
    [app].[Location],
    [app].[Frequency],
    [app].[StartDate],
    [app].[EndDate],
    [app].[SyncFlag],
    [app].[FolderId],
    [c_1].[AttendeesCount],
    [x].[ParticipationStatus],
    [x].[Role],
    [app].[ComponentIdentifier],
    [app].[StartDateTimeZoneId],
    [app].[EndDateTimeZoneId],
    [app].[EventStatus],
    [app].[OrganizerAddress],
    [app].[RecurrenceType],
    [app].[RecurrenceId],
    CASE
        WHEN (([f].[Local] = TRUE OR ([f].[UserPrivileges] & 4) > 0)
            AND ([f].[ResourceTypes] & 2) > 0
            AND ([f].[ResourceTypes] & 8) = 0
            AND ([f].[ResourceTypes] & 4) = 0
            AND ([f].[Components] & 1) > 0
            AND ([f].[FolderFlags] & 2) = 0
            AND ([f].[FolderFlags] & 4) = 0
            )
        THEN FALSE
        ELSE TRUE
    END AS IsReadOnly
FROM
    [CalendarEvent] [app]
        INNER JOIN [Folder] [f] ON [f].[Id] = [app].[FolderId]
        INNER JOIN [CalendarEventCache] [c_1] ON [app].[Id] = [c_1].[Id]
        LEFT JOIN [CalendarAttendee] [x] ON [x].[EventId] = [app].[Id] AND ([x].[SyncFlag] & 4) = 0 AND ([x].[Address] IS NULL OR [x].[Address] = 'mailto:{EscapeSqlText(accountEmailAddressService.GetCurrentAccountEmailAddress())}')
WHERE ([app].[SyncFlag] & 4) = 0";
    }

    /// <summary>
    /// This repository writes its own joined SQL, and any access to TableName throws
    /// NotSupportedException.
    /// </summary>
    protected override string TableName => throw new NotSupportedException();

    /// <summary>
    /// Doubles every single quote so the value can sit inside a single-quoted SQL literal, so a'b
    /// becomes a''b; a null value is returned as null.
    /// </summary>
    private static string EscapeSqlText(string value)
    {
        return value?.Replace("'", "''");
    }

    public Dictionary<ListItemId, AppointmentLight> GetAppointmentsData(IEnumerable<UInt64> ids)
    {
        return Read(executionContext =>
        {
            var result = new Dictionary<ListItemId, AppointmentLight>();
            // The ids are joined with commas and appended to the base WHERE, so ids {3, 7} add
            // "AND [app].[Id] IN (3,7);".
            using (var command = CreateCommand(executionContext, selectQueryString + " AND [app].[Id] IN (" + string.Join(",", ids) + ");"))
            using (var reader = executionContext.ExecuteReader(command))
                while (reader.Read())
                {
                    var data = ReadData(reader);
                    // The key pairs the repository's account with the id narrowed to int; if the
                    // join yields several rows for one event, the last row read replaces earlier
                    // ones.
                    var itemId = new ListItemId(data.Account, (int)(data.Id));
                    result[itemId] = data;
                }
            return result;
        });
    }

    private AppointmentLight ReadData(IDataReader reader)
    {
        // Columns are read by ordinal in the exact order of selectQueryString's SELECT, so adding
        // or reordering columns there needs matching changes here. IsAllDay is true only when both
        // time-zone ids are null. The attendee status combines the parsed status description with
        // the role, and either may be null because of the LEFT JOIN.
        return new AppointmentLight
        {
            Id = (ulong)reader.GetInt64(0),
            Account = account,
            Summary = reader[1] as string,
            Location = reader[2] as string,
            Frequency = (RecurrenceFrequency)(reader.GetInt32(3)),
            StartDate = reader.GetInt64(4),
            EndDate = reader.GetInt64(5),
            SyncFlag = (SyncFlag)(reader.GetInt32(6)),
            FolderId = (ulong)reader.GetInt64(7),
            AttendeesCount = reader.GetInt32(8),
            AttendeeStatus = ParticipationStatusLightExtensions.ToParticipationStatusLight(EnumHelper.FromDescription<ParticipationStatus>(reader[9] as string), reader[10] as string),
            ComponentIdentifier = reader.GetString(11),
            IsAllDay = reader.IsDBNull(12) && reader.IsDBNull(13),
            EventStatus = (ParticipationStatus)reader.GetInt64(14),
            OrganizerAddress = !reader.IsDBNull(15) ? reader.GetString(15) : null,
            RecurrenceType = (EventRecurrenceType)reader.GetInt32(16),
            RecurrenceId = reader.GetInt64(17),
            IsReadOnly = reader.GetBoolean(18)
        };
    }

    /// <summary>
    /// Returns one IComparable array per matching event, with one value per sort property in the
    /// given order. The where text is appended verbatim after the fixed filters, so it must be a
    /// complete SQL condition over the aliases app, c_1 and x.
    /// </summary>
    public List<IComparable[]> GetAppointments(SortProperty[] sortProperties, string where)
    {
        var sortPropertiesString = BuildSortPropertiesString(sortProperties);

        return Read<List<IComparable[]>>(executionContext =>
        {
            // Unlike the base query, this one does not join the Folder table; the selected columns
            // come from BuildSortPropertiesString.
            using (var command = CreateCommand(executionContext, $@"
SELECT
    {sortPropertiesString}
FROM
    [CalendarEvent] [app]
        INNER JOIN [CalendarEventCache] [c_1] ON [app].[Id] = [c_1].[Id]
        LEFT JOIN [CalendarAttendee] [x] ON [x].[EventId] = [app].[Id] AND ([x].[SyncFlag] & 4) = 0 AND ([x].[Address] IS NULL OR [x].[Address] = 'mailto:{EscapeSqlText(accountEmailAddressService.GetCurrentAccountEmailAddress())}')
WHERE ([app].[SyncFlag] & 4) = 0
AND {where};"))
            {
                var result = new List<IComparable[]>();
                using (var reader = executionContext.ExecuteReader(command))
                    while (reader.Read())
                    {
                        var sortPropertyValues = ReadSortProperties(reader, sortProperties);
                        result.Add(sortPropertyValues);
                    }
                return result;
            }
        });
    }

    /// <summary>
    /// Maps each sort property to columns: AppointmentType and AttendeeStatus give two,
    /// EventStartDate and EventEndDate give three, the other mapped types give one, and unmapped
    /// types add nothing. For example, Subject then EventDuration gives
    /// "[app].[Summary],[app].[EndDate] - [app].[StartDate]".
    /// </summary>
    private string BuildSortPropertiesString(SortProperty[] sortProperties)
    {
        var queryStringBuilder = new StringBuilder();
        bool skipAppending;
        foreach (var sortProperty in sortProperties)
        {
            skipAppending = false;
            if (sortProperty.Type == SortPropertyType.EventSummary)
            {
                queryStringBuilder.Append("[app].[Id]");
            }
            else if (sortProperty.Type == SortPropertyType.Subject)
            {
                queryStringBuilder.Append("[app].[Summary]");
            }
            else if (sortProperty.Type == SortPropertyType.EventLocation)
            {
                queryStringBuilder.Append("[app].[Location]");
            }
            else if (sortProperty.Type == SortPropertyType.AppointmentType)
            {
                queryStringBuilder.Append("[app].[Frequency], [c_1].[AttendeesCount]");
            }
            else if (sortProperty.Type == SortPropertyType.EventStartDate)
            {
                queryStringBuilder.Append("[app].[StartDate], [app].[StartDateTimeZoneId], [app].[EndDateTimeZoneId]");
            }
            else if (sortProperty.Type == SortPropertyType.EventEndDate)
            {
                queryStringBuilder.Append("[app].[EndDate], [app].[StartDateTimeZoneId], [app].[EndDateTimeZoneId]");
            }
            else if (sortProperty.Type == SortPropertyType.EventDuration)
            {
                queryStringBuilder.Append("[app].[EndDate] - [app].[StartDate]");
            }
            else if (sortProperty.Type == SortPropertyType.AttendeeStatus)
            {
                queryStringBuilder.Append("[x].[ParticipationStatus], [x].[Role]");
            }
            else if (sortProperty.Type == SortPropertyType.CalendarFolder)
            {
                queryStringBuilder.Append("[app].[FolderId]");
            }
            else
            {
                skipAppending = true;
            }

            // A comma follows each mapped property unless it is the same object as the array's
            // last element.
            if (!skipAppending && (object)sortProperty != (object)sortProperties.Last())
            {
                queryStringBuilder.Append(",");
            }
        }

        return queryStringBuilder.ToString();
    }

    /// <summary>
    /// Turns one reader row into sort values using the column layout from
    /// BuildSortPropertiesString; a type with no case here throws NotSupportedException.
    /// </summary>
    private IComparable[] ReadSortProperties(IDataReader reader, SortProperty[] sortProperties)
    {
        var sortPropertiesValues = new IComparable[sortProperties.Length];
        int readPosition = 0;
        for (int i = 0; i < sortProperties.Length; i++)
        {
            // readPosition counts the extra columns used so far by multi-column properties. For
            // AppointmentType, EventStartDate, Subject: i=0 reads columns 0 and 1 and readPosition
            // becomes 1; i=1 reads 2, 3 and 4 and readPosition becomes 3; i=2 reads column 5.
            var readPositionAndIndex = i + readPosition;
            switch (sortProperties[i].Type)
            {
                case SortPropertyType.EventSummary:
                    // The summary sort key is the event id wrapped in a ListItemId for this
                    // account.
                    sortPropertiesValues[i] = new ListItemId(account, reader.GetInt32(readPositionAndIndex));
                    break;
                case SortPropertyType.Subject:
                    // Null text becomes an empty string, so every entry is a non-null comparable.
                    sortPropertiesValues[i] = reader[readPositionAndIndex] as string ?? string.Empty;
                    break;
                case SortPropertyType.EventLocation:
                    sortPropertiesValues[i] = reader[readPositionAndIndex] as string ?? string.Empty;
                    break;
                case SortPropertyType.AppointmentType:
                    var frequency = (RecurrenceFrequency)reader.GetInt32(readPositionAndIndex);
                    var attendeesCount = reader.GetInt32(readPositionAndIndex + 1);
                    sortPropertiesValues[i] = (int)(AppointmentLightHelper.GetAppointmentLightType(frequency, attendeesCount));
                    readPosition++;
                    break;
                case SortPropertyType.EventStartDate:
                case SortPropertyType.EventEndDate:
                    var timezone = reader[readPositionAndIndex + 1] as string;
                    var durationTimezone = reader[readPositionAndIndex + 2] as string;
                    bool isAllDateEvent = timezone == null && durationTimezone == null;
                    // Stored values are read as UTC ticks. When both time-zone columns are null
                    // the event is all-day and the UTC value is kept; otherwise the value is
                    // shifted with FromUtcToLocalTimeZone.
                    sortPropertiesValues[i] = isAllDateEvent ? new DateTime(reader.GetInt64(readPositionAndIndex), DateTimeKind.Utc) : new DateTime(reader.GetInt64(readPositionAndIndex), DateTimeKind.Utc).FromUtcToLocalTimeZone();
                    readPosition += 2;
                    break;
                case SortPropertyType.EventDuration:
                    // The column holds EndDate minus StartDate, read as ticks.
                    sortPropertiesValues[i] = new TimeSpan(reader.GetInt64(readPositionAndIndex));
                    break;
                case SortPropertyType.AttendeeStatus:
                    var status = reader[readPositionAndIndex] as string;
                    var role = reader[readPositionAndIndex + 1] as string;
                    sortPropertiesValues[i] = (int)ParticipationStatusLightExtensions.ToParticipationStatusLight(EnumHelper.FromDescription<ParticipationStatus>(status), role);
                    readPosition++;
                    break;
                case SortPropertyType.CalendarFolder:
                    sortPropertiesValues[i] = reader.GetInt32(readPositionAndIndex);
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
        return sortPropertiesValues;
    }
}

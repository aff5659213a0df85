/*
 * Maps rows of the CalendarAttendee table to CalendarAttendee objects and back, on top of the
 * generic DataRepository base, and adds two lookups: by event and by sync flag. The constructor
 * registers two named prepared queries, and the public lookups later fetch them by those same
 * names inside Read. ColumnToIndexMap fixes each column's ordinal, CreateItem reads rows by those
 * same ordinals, and CreateMap gives the matching column names, so the three must change together.
 * GetValue and AddToModificationGroups supply per-column values for writes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

[AutoGenerateRepository("CalendarAttendee")]
public class CalendarAttendeeRepository : DataRepository<CalendarAttendee, CalendarAttendeeColumn>,

    ICalendarAttendeeRepository
{

    /// <summary>
    /// Built on the first get of ColumnToIndexMap and reused after that; the null! only quiets the
    /// nullable warning until then.
    /// </summary>
    private Dictionary<CalendarAttendeeColumn, int> columnToIndexMap = null!;

    public CalendarAttendeeRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.CreateUniqueIdProvider | DataRepositoryOptions.ReadOnly)
        : base(dataContext, options)
    {
        // Runs right after the base constructor, so both named commands are registered before any
        // lookup method can ask for them.
        CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        // Selects only the Id of rows whose EventId equals the single parameter, with Limit(1), so
        // an existence check needs at most one row.
        Query<CalendarAttendeeColumn> eventHasAttendeesQuery = new QueryBuilder<CalendarAttendeeColumn>()
            .Select(CalendarAttendeeColumn.Id)
            .Where(CalendarAttendeeColumn.EventId, MatchOperator.Equals, SqlParameter.Next)
            .Limit(1)
            .Build();

        // This name must match the string that EventHasAttendees passes to GetPreparedCommand.
        AddPreparedCommand("EventHasAttendees", eventHasAttendeesQuery);

        // Matches rows where SyncFlag AND the parameter is non-zero, so a row matches if it shares
        // any bit with the given flag. For example, a stored value of 6 with parameter 2 gives 2
        // and matches, while parameter 1 gives 0 and does not. Nothing in this query asks for
        // distinct EventIds, so an event with several matching attendees can be listed more than
        // once.
        Query<CalendarAttendeeColumn> findEventIdsBySyncFlagQuery = new QueryBuilder<CalendarAttendeeColumn>()
            .Select(CalendarAttendeeColumn.EventId)
            .WhereBitwise(CalendarAttendeeColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.NonEqual, 0)
            .Build();

        AddPreparedCommand("FindEventIdsBySyncFlag", findEventIdsBySyncFlagQuery);
    }

    /// <summary>
    /// Returns the EventIds selected by the FindEventIdsBySyncFlag query.
    /// </summary>
    public IReadOnlyList<ulong> FindEventIdsBySyncFlag(OfficeSuite.Organizer.Common.Enums.SyncFlag flag)
    {
        return Read(executionContext =>
        {
            // The flag is passed as an int, the same type CreateItem reads SyncFlag as.
            return ExecuteReadIdsPreparedCommand("FindEventIdsBySyncFlag", executionContext, new object[] { (int)flag });
        });
    }

    public bool EventHasAttendees(ulong eventId)
    {
        return Read(executionContext =>
        {
            // The command is looked up by name for this execution context.
            DataCommand command = GetPreparedCommand(executionContext, "EventHasAttendees");

            // Setting the parameter and running the reader are two steps. The lock keeps them
            // together for every thread that gets the same command object, so one caller's eventId
            // can't be replaced before its query runs.
            lock (command)
            {
                // Index 0 is the only parameter, the EventId placeholder from the query built in
                // CreatePrepareCommands.
                command.SetParameter(0, eventId);

                bool ret = false;
                using (IDataReader reader = executionContext.ExecuteReader(command))
                {
                    // Read() is true when at least one row came back. With Limit(1) that means the
                    // event has any attendee at all.
                    ret = reader.Read();
                }

                return ret;
            }
        });
    }


    /// <summary>
    /// Gives the position of each column in a full result row. CreateItem uses the same numbers
    /// directly, so changing one means changing the other.
    /// </summary>
    protected override Dictionary<CalendarAttendeeColumn, int> ColumnToIndexMap
    {
        get
        {
                columnToIndexMap ??= new Dictionary<CalendarAttendeeColumn, int> {
                    { CalendarAttendeeColumn.Id, 0 },
                    { CalendarAttendeeColumn.EventId, 1 },
                    { CalendarAttendeeColumn.SyncFlag, 2 },
                    { CalendarAttendeeColumn.LocalVersion, 3 },
                    { CalendarAttendeeColumn.DisplayName, 4 },
                    { CalendarAttendeeColumn.Address, 5 },
                    { CalendarAttendeeColumn.Type, 6 },
                    { CalendarAttendeeColumn.Role, 7 },
                    { CalendarAttendeeColumn.ParticipationStatus, 8 },
                    { CalendarAttendeeColumn.DelegatedTo, 9 },
                    { CalendarAttendeeColumn.DelegatedFrom, 10 },
                    { CalendarAttendeeColumn.Rsvp, 11 },
                    { CalendarAttendeeColumn.SentBy, 12 },
                    { CalendarAttendeeColumn.SchedulingStatus, 13 },
                    { CalendarAttendeeColumn.SchedulerType, 14 },
                    { CalendarAttendeeColumn.AttendeeOrder, 15 },
                };
            
                return columnToIndexMap;
        }
    }

    /// <summary>
    /// A plain cast, so the numeric value is the enum member's own value; GetColumnByValue reverses
    /// it.
    /// </summary>
    protected override ulong GetColumnValue(CalendarAttendeeColumn column)
    {
        return (ulong)column;
    }

    protected override CalendarAttendeeColumn GetColumnByValue(ulong column)
    {
        return (CalendarAttendeeColumn)column;
    }

    protected override string TableName
    {
        get
        {
            return "CalendarAttendee";
        }
    }

    /// <summary>
    /// Reads a full row by fixed ordinals 1 to 15, skipping ordinal 0 because the id arrives as a
    /// separate argument and is applied with SetId after construction. Only the string columns are
    /// checked for DBNull. EventId, SyncFlag, LocalVersion, Rsvp and AttendeeOrder are read with no
    /// null check. The two 64-bit fields are read as signed values and cast to ulong.
    /// </summary>
    protected override CalendarAttendee CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        CalendarAttendee item = new CalendarAttendee(
            // EventId
            (ulong)dataReader.GetInt64(1),
            // SyncFlag
            (OfficeSuite.Organizer.Common.Enums.SyncFlag)dataReader.GetInt32(2),
            // LocalVersion
            (ulong)dataReader.GetInt64(3),
            // DisplayName
            dataReader.IsDBNull(4) ? null : dataReader.GetString(4),
            // Address
            dataReader.IsDBNull(5) ? null : dataReader.GetString(5),
            // Type
            dataReader.IsDBNull(6) ? null : dataReader.GetString(6),
            // Role
            dataReader.IsDBNull(7) ? null : dataReader.GetString(7),
            // ParticipationStatus
            dataReader.IsDBNull(8) ? null : dataReader.GetString(8),
            // DelegatedTo
            dataReader.IsDBNull(9) ? null : dataReader.GetString(9),
            // DelegatedFrom
            dataReader.IsDBNull(10) ? null : dataReader.GetString(10),
            // Rsvp
            dataReader.GetBoolean(11),
            // SentBy
            dataReader.IsDBNull(12) ? null : dataReader.GetString(12),
            // SchedulingStatus
            dataReader.IsDBNull(13) ? null : dataReader.GetString(13),
            // SchedulerType
            dataReader.IsDBNull(14) ? null : dataReader.GetString(14),
            // AttendeeOrder
            dataReader.GetInt32(15)
        );
        // The id is set here because the constructor takes no id.
        SetId(item, id);
        return item;
    }

    /// <summary>
    /// Maps each column to its name in the table. It matches the column set of ColumnToIndexMap and
    /// includes Id.
    /// </summary>
    protected override Dictionary<CalendarAttendeeColumn, string> CreateMap()
    {
        return new Dictionary<CalendarAttendeeColumn, string> {
            { CalendarAttendeeColumn.Id , "Id" },
            { CalendarAttendeeColumn.EventId , "EventId" },
            { CalendarAttendeeColumn.SyncFlag , "SyncFlag" },
            { CalendarAttendeeColumn.LocalVersion , "LocalVersion" },
            { CalendarAttendeeColumn.DisplayName , "DisplayName" },
            { CalendarAttendeeColumn.Address , "Address" },
            { CalendarAttendeeColumn.Type , "Type" },
            { CalendarAttendeeColumn.Role , "Role" },
            { CalendarAttendeeColumn.ParticipationStatus , "ParticipationStatus" },
            { CalendarAttendeeColumn.DelegatedTo , "DelegatedTo" },
            { CalendarAttendeeColumn.DelegatedFrom , "DelegatedFrom" },
            { CalendarAttendeeColumn.Rsvp , "Rsvp" },
            { CalendarAttendeeColumn.SentBy , "SentBy" },
            { CalendarAttendeeColumn.SchedulingStatus , "SchedulingStatus" },
            { CalendarAttendeeColumn.SchedulerType , "SchedulerType" },
            { CalendarAttendeeColumn.AttendeeOrder , "AttendeeOrder" },
        };
    }

    /// <summary>
    /// Returns the value to write for one column. Null strings become DBNull.Value, so the
    /// parameter carries a database null. Value types come back boxed as they are.
    /// </summary>
    protected override object? GetValue(CalendarAttendee item, CalendarAttendeeColumn field)
    {
        switch (field)
        {
            case CalendarAttendeeColumn.EventId: return item.EventId;
            case CalendarAttendeeColumn.SyncFlag: return item.SyncFlag;
            case CalendarAttendeeColumn.LocalVersion: return item.LocalVersion;
            case CalendarAttendeeColumn.DisplayName: return item.DisplayName ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.Address: return item.Address ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.Type: return item.Type ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.Role: return item.Role ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.ParticipationStatus: return item.ParticipationStatus ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.DelegatedTo: return item.DelegatedTo ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.DelegatedFrom: return item.DelegatedFrom ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.Rsvp: return item.Rsvp;
            case CalendarAttendeeColumn.SentBy: return item.SentBy ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.SchedulingStatus: return item.SchedulingStatus ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.SchedulerType: return item.SchedulerType ?? (object)DBNull.Value;
            case CalendarAttendeeColumn.AttendeeOrder: return item.AttendeeOrder;
            // Id has no case here, so asking for Id also lands in this branch and throws.
            default:
                throw new NotImplementedException($"Unsupported type CalendarAttendeeColumn.{field}");
        }
    }

    protected override void Set(CalendarAttendee item, in ColumnValue<CalendarAttendeeColumn> value)
    {
        // All per-column assignment is handed to the entity's own Set.
        item.Set(value);
    }

    /// <summary>
    /// Adds one entry per column that IsModified reports for this item, keyed by item.Id, using the
    /// same ulong column values as GetColumnValue. Id itself is never added. Strings go in as they
    /// are, possibly null, with no DBNull conversion as in GetValue.
    /// </summary>
    protected override void AddToModificationGroups(CalendarAttendee item, ModificationGrouping<CalendarAttendeeColumn> modificationGrouping)
    {
        if (IsModified(item, (ulong)CalendarAttendeeColumn.EventId))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.EventId, item.EventId);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.SyncFlag))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.SyncFlag, item.SyncFlag);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.LocalVersion))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.LocalVersion, item.LocalVersion);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.DisplayName))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.DisplayName, item.DisplayName);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.Address))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.Address, item.Address);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.Type))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.Type, item.Type);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.Role))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.Role, item.Role);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.ParticipationStatus))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.ParticipationStatus, item.ParticipationStatus);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.DelegatedTo))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.DelegatedTo, item.DelegatedTo);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.DelegatedFrom))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.DelegatedFrom, item.DelegatedFrom);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.Rsvp))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.Rsvp, item.Rsvp);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.SentBy))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.SentBy, item.SentBy);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.SchedulingStatus))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.SchedulingStatus, item.SchedulingStatus);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.SchedulerType))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.SchedulerType, item.SchedulerType);
        if (IsModified(item, (ulong)CalendarAttendeeColumn.AttendeeOrder))
            modificationGrouping.Add(item.Id, CalendarAttendeeColumn.AttendeeOrder, item.AttendeeOrder);
    }
    
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params CalendarAttendeeColumn[] columnsToRead)
    {
        // Hands back the given reader through a cast to IDataReader, so reads go straight to it.
        // The cast throws if TDataReader does not implement IDataReader.
        return (IDataReader)dbDataReader;
    }

}

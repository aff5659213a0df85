/*
 * Maps rows of the CalendarReminder table to CalendarReminder entities on top of the generic
 * DataRepository base. Reads build entities from fixed column positions in a data reader. Writes
 * take values column by column, turning missing optional values into DBNull. Updates send only the
 * columns the base reports as modified. The constructor registers one prepared query, which
 * FindEventIdsBySyncFlag later runs by the same key string, so the two names must stay in step.
 */
#nullable enable

using System;
using System.Collections.Generic;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

[AutoGenerateRepository("CalendarReminder")]
public class CalendarReminderRepository
    : DataRepository<CalendarReminder, CalendarReminderColumn>, ICalendarReminderRepository
{
    /// <summary>
    /// Cache behind ColumnToIndexMap; it stays null until the property is first read and is then
    /// reused.
    /// </summary>
    private Dictionary<CalendarReminderColumn, int>? columnToIndexMap;

    public CalendarReminderRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.All)
        : base(dataContext, options)
    {
        // Registering here means the prepared command exists before FindEventIdsBySyncFlag can
        // look it up by name.
        CreatePrepareCommands();
    }

    private void CreatePrepareCommands()
    {
        // Selects EventId where SyncFlag ANDed with the next positional parameter is nonzero, so a
        // row matches if it shares any bit with the given flag. For example, a stored 0b0110 with
        // parameter 0b0010 gives 0b0010 and matches, while parameter 0b1000 gives 0 and does not.
        var query = new QueryBuilder<CalendarReminderColumn>()
            .Select(CalendarReminderColumn.EventId)
            .WhereBitwise(CalendarReminderColumn.SyncFlag, BitwiseOperator.And, SqlParameter.Next, MatchOperator.NotEqual, 0)
            .Build();
        AddPreparedCommand("FindEventIdsBySyncFlag", query);
    }

    public IReadOnlyList<ulong> FindEventIdsBySyncFlag(SyncFlag flag)
    {
        // The flag is cast to int to fill the query's single parameter slot.
        return Read(executionContext => ExecuteReadIdsPreparedCommand("FindEventIdsBySyncFlag", executionContext, new object[] { (int)flag }));
    }

    /// <summary>
    /// These ordinals must agree with the positions CreateItem reads, from Id at 0 through
    /// Description at 8.
    /// </summary>
    protected override Dictionary<CalendarReminderColumn, int> ColumnToIndexMap
    {
        get
        {
            if (this.columnToIndexMap is null )
            {
                this.columnToIndexMap = new()
                {
                    [CalendarReminderColumn.Id] = 0,
                    [CalendarReminderColumn.EventId] = 1,
                    [CalendarReminderColumn.SyncFlag] = 2,
                    [CalendarReminderColumn.LocalVersion] = 3,
                    [CalendarReminderColumn.Action] = 4,
                    [CalendarReminderColumn.TriggerDate] = 5,
                    [CalendarReminderColumn.TriggerDuration] = 6,
                    [CalendarReminderColumn.Repeat] = 7,
                    [CalendarReminderColumn.Description] = 8
                };
            }
            return this.columnToIndexMap;
        }
    }

    /// <summary>
    /// The enum value itself serves as the numeric column key; AddToModificationGroups uses the
    /// same cast when calling IsModified.
    /// </summary>
    protected override ulong GetColumnValue(CalendarReminderColumn column) => (ulong)column;
    protected override CalendarReminderColumn GetColumnByValue(ulong column) => (CalendarReminderColumn)column;

    protected override string TableName => "CalendarReminder";

    protected override CalendarReminder CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // Action, TriggerDate, TriggerDuration and Description are checked with IsDBNull before
        // reading; EventId, SyncFlag, LocalVersion and Repeat are read without a check. Column 0
        // is not read here, because the id arrives as a parameter and is applied by SetId.
        CalendarReminder item = new((ulong)dataReader.GetInt64(1), (SyncFlag)dataReader.GetInt32(2), (ulong)dataReader.GetInt64(3), dataReader.IsDBNull(4) ? null : dataReader.GetString(4), dataReader.IsDBNull(5) ? null : dataReader.GetInt64(5), dataReader.IsDBNull(6) ? null : dataReader.GetInt32(6), dataReader.GetInt32(7), dataReader.IsDBNull(8) ? null : dataReader.GetString(8));
        SetId(item, id);
        return item;
    }

    /// <summary>
    /// Gives the SQL column names, keyed the same way as ColumnToIndexMap.
    /// </summary>
    protected override Dictionary<CalendarReminderColumn, string> CreateMap() =>
        new()
        {
            [CalendarReminderColumn.Id] = "Id",
            [CalendarReminderColumn.EventId] = "EventId",
            [CalendarReminderColumn.SyncFlag] = "SyncFlag",
            [CalendarReminderColumn.LocalVersion] = "LocalVersion",
            [CalendarReminderColumn.Action] = "Action",
            [CalendarReminderColumn.TriggerDate] = "TriggerDate",
            [CalendarReminderColumn.TriggerDuration] = "TriggerDuration",
            [CalendarReminderColumn.Repeat] = "Repeat",
            [CalendarReminderColumn.Description] = "Description"
        };

    /// <summary>
    /// Id has no arm, so asking for it reaches the default arm and throws. Null optional values
    /// become DBNull.Value so that a SQL NULL is written.
    /// </summary>
    protected override object GetValue(CalendarReminder item, CalendarReminderColumn field) =>
        field switch{
            CalendarReminderColumn.EventId => item.EventId,
            CalendarReminderColumn.SyncFlag => item.SyncFlag,
            CalendarReminderColumn.LocalVersion => item.LocalVersion,
            CalendarReminderColumn.Action => item.Action ?? (object)DBNull.Value,
            CalendarReminderColumn.TriggerDate => item.TriggerDate is long u20 ? u20 : (object)DBNull.Value,
            CalendarReminderColumn.TriggerDuration => item.TriggerDuration is int u21 ? u21 : (object)DBNull.Value,
            CalendarReminderColumn.Repeat => item.Repeat,
            CalendarReminderColumn.Description => item.Description ?? (object)DBNull.Value,
            _ => throw new NotImplementedException($"Unsupported type CalendarReminderColumn.{field}"),
        };

    /// <summary>
    /// Applying the value is left to the entity's own Set method.
    /// </summary>
    protected override void Set(CalendarReminder item, in ColumnValue<CalendarReminderColumn> value)
    {
        item.Set(value);
    }

    /// <summary>
    /// Each column is checked on its own, so an update carries only the changed fields. Id is never
    /// added, because it names the row being updated.
    /// </summary>
    protected override void AddToModificationGroups(CalendarReminder item, ModificationGrouping<CalendarReminderColumn> modificationGrouping)
    {
        if (IsModified(item, (ulong)CalendarReminderColumn.EventId))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.EventId, item.EventId);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.SyncFlag))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.SyncFlag, item.SyncFlag);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.LocalVersion))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.LocalVersion, item.LocalVersion);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.Action))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.Action, item.Action);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.TriggerDate))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.TriggerDate, item.TriggerDate);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.TriggerDuration))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.TriggerDuration, item.TriggerDuration);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.Repeat))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.Repeat, item.Repeat);
        }
        if (IsModified(item, (ulong)CalendarReminderColumn.Description))
        {
            modificationGrouping.Add(item.Id, CalendarReminderColumn.Description, item.Description);
        }
    }

    /// <summary>
    /// Returns the incoming reader unchanged; columnsToRead is not used.
    /// </summary>
    protected override System.Data.IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params CalendarReminderColumn[] columnsToRead) => dbDataReader;
}

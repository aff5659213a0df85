using System;
using System.Collections.Generic;
using System.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Calendar.Storage.Repositories;

/// <summary>
/// A repository for the event reminders metadata table.
/// </summary>
[AutoGenerateRepository(nameof(CalendarEvent))]
public class CalendarEventReminderMetadataRepository : DataRepository<CalendarEventReminderMetadata, CalendarEventReminderMetadataColumn>, ICalendarEventReminderMetadataRepository
{
    /// <summary>
    /// Creates a reference to the <see cref="CalendarEventReminderMetadataRepository"/> instance.
    /// </summary>
    /// <param name="dataContext">The <see cref="DataContext"/> instance.</param>
    /// <param name="options">The <see cref="DataRepositoryOptions"/> value.</param>
    public CalendarEventReminderMetadataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Default)
        : base(dataContext, options)
    {
        // A stored null NextReminder means no reminder is scheduled. The explicit IS NOT null test
        // keeps such rows out of the result even though the comparison alone would normally drop
        // them in SQL. The comparison is inclusive, so a reminder due at exactly the given ticks
        // counts as due.
        var findEventIdsWithNextReminderBeforeTicksCommand = new QueryBuilder<CalendarEventReminderMetadataColumn>()
            .Select(CalendarEventReminderMetadataColumn.Id)
            .Where(CalendarEventReminderMetadataColumn.NextReminder, MatchOperator.IsNot, null).And()
            .Where(CalendarEventReminderMetadataColumn.NextReminder, MatchOperator.LessThanOrEqual, SqlParameter.Next).Build();

        // The command is registered under the method name, and the method looks it up by that same
        // name. Renaming the method through nameof keeps the two in step.
        AddPreparedCommand(nameof(FindEventIdsWithNextReminderBeforeTicks), findEventIdsWithNextReminderBeforeTicksCommand);

        // A row qualifies when any one of the three reminder fields is set. SnoozedReminders is
        // compared with an empty string rather than null, so the outcome for a null
        // SnoozedReminders depends on how the builder renders that comparison.
        var metadataWithRemindersCommand = new QueryBuilder<CalendarEventReminderMetadataColumn>()
            .Select(SelectPreparedCommandFields)
            .Where(CalendarEventReminderMetadataColumn.SnoozedReminders, MatchOperator.IsNot, string.Empty).Or()
            .Where(CalendarEventReminderMetadataColumn.NextReminder, MatchOperator.IsNot, null).Or()
            .Where(CalendarEventReminderMetadataColumn.LastReminder, MatchOperator.IsNot, null).Build();

        // This is looked up by nameof in GetMetadatasWithReminders, so the key follows renames of
        // that method.
        AddPreparedCommand(nameof(GetMetadatasWithReminders), metadataWithRemindersCommand);
    }
    
    /// <summary>
    /// Searches for the identifiers of all items with a <see cref="CalendarEventReminderMetadata.NextReminder" /> value
    /// which is not <see langword="null" /> and less than or equal to the specified <paramref name="ticks" />&#160;value.
    /// </summary>
    /// <param name="ticks">The ticks value to match items in the <see cref="CalendarEventReminderMetadata.NextReminder" /> field with.</param>
    /// <returns>An <see cref="IReadOnlyList{T}" />&#160;instance that represents the collection of identifiers of the
    /// <see cref="CalendarEventReminderMetadata" /> items which satisfy the search criteria specified.
    /// </returns>
    public IReadOnlyList<ulong> FindEventIdsWithNextReminderBeforeTicks(long ticks)
    {
        // The ticks value is bound to the single SqlParameter.Next placeholder, so the array must
        // hold exactly one element.
        return Read(executionContext => ExecuteReadIdsPreparedCommand(nameof(FindEventIdsWithNextReminderBeforeTicks), executionContext, new object[] { ticks }));
    }

    /// <summary>
    /// Searches for all items with a <see cref="CalendarEventReminderMetadata.SnoozedReminders" /> field value
    /// which is not an empty string, or a <see cref="CalendarEventReminderMetadata.NextReminder" /> field value not <see langword="null" />,
    /// or a <see cref="CalendarEventReminderMetadata.LastReminder" /> field value not <see langword="null" />.
    /// </summary>
    /// <returns>An <see cref="IReadOnlyList{T}" />&#160;instance that represents the collection of <see cref="CalendarEventReminderMetadata" />
    /// instances which satisfy the search criteria specified.
    /// </returns>
    public IReadOnlyList<CalendarEventReminderMetadata> GetMetadatasWithReminders()
    {
        // The explicit type argument fixes the result as a read-only list for Read's generic
        // inference.
        return Read<IReadOnlyList<CalendarEventReminderMetadata>>(ce => ExecuteReadPreparedCommand(nameof(GetMetadatasWithReminders), ce));
    }

    /// <summary>
    /// Backing field for ColumnToIndexMap, which stays null until the first read.
    /// </summary>
    private Dictionary<CalendarEventReminderMetadataColumn, int> columnToIndexMap;

    /// <summary>
    /// A <see cref="Dictionary{TKey, TValue}"/> object where the key specifies the column value
    /// and the value for each pair specifies the index of that column within a data record.
    /// </summary>
    protected override Dictionary<CalendarEventReminderMetadataColumn, int> ColumnToIndexMap
    {
        get
        {
            // This is built lazily on first access and then reused. Two threads reaching it at the
            // same time could each build a map, but both maps would have the same content. The
            // indexes must match the reader ordinals in CreateItem and the bit positions in
            // AddToModificationGroups.
            columnToIndexMap ??= new Dictionary<CalendarEventReminderMetadataColumn, int>()
            {
                [CalendarEventReminderMetadataColumn.Id] = 0,
                [CalendarEventReminderMetadataColumn.ComponentIdentifier] = 1,
                [CalendarEventReminderMetadataColumn.SnoozedReminders] = 2,
                [CalendarEventReminderMetadataColumn.LastReminder] = 3,
                [CalendarEventReminderMetadataColumn.LastReminderEventOccurrence] = 4,
                [CalendarEventReminderMetadataColumn.NextReminder] = 5,
                [CalendarEventReminderMetadataColumn.NextReminderEventOccurrence] = 6
            };

            // Every call after the first returns this same instance, so callers must not change
            // it.
            return columnToIndexMap;
        }
    }

    /// <summary>
    /// Gets an <see cref="ulong"/> value which specifies the corresponding field value within this instance.
    /// </summary>
    /// <param name="column">The value to retrieve the field to retrieve a <see cref="ulong"/> value for.</param>
    /// <returns>A <see cref="ulong"/> value which represents the specified <paramref name="column"/> corresponding field value
    /// within this instance.</returns>
    protected override ulong GetColumnValue(CalendarEventReminderMetadataColumn column) => (ulong) column;

    /// <summary>
    /// Gets a field value by its <see cref="ulong"/> representation value.
    /// </summary>
    /// <param name="column">The value to retrieve the <see cref="CalendarEventReminderMetadataColumn"/> field for.</param>
    /// <returns>The <see cref="CalendarEventReminderMetadataColumn"/> value which corresponds to the specified
    /// <paramref name="column"/> information.</returns>
    protected override CalendarEventReminderMetadataColumn GetColumnByValue(ulong column) => (CalendarEventReminderMetadataColumn) column;

    /// <summary>
    /// Gets the name value of this instance.
    /// </summary>
    protected override string TableName => nameof(CalendarEvent);
    
    /// <summary>
    /// Creates a new <see cref="CalendarEventReminderMetadata"/> instance that is initialized with the data record information
    /// specified.
    /// </summary>
    /// <param name="id">The identifier of the <see cref="CalendarEventReminderMetadata"/> object.</param>
    /// <param name="dataReader">The data record which contains the item information.</param>
    /// <typeparam name="TDataReader">The type parameter which specifies the type of data record.</typeparam>
    /// <returns>The <see cref="CalendarEventReminderMetadata"/> that will be initialized with the
    /// data record information specified.</returns>
    protected override CalendarEventReminderMetadata CreateItem<TDataReader>(ulong id, TDataReader dataReader)
    {
        // The reader ordinals 1 through 6 follow ColumnToIndexMap and the field order of the
        // prepared select. A null column becomes a null string or a null long rather than
        // throwing. Ordinal 0 holds the Id, which is applied separately through SetId.
        var item = new CalendarEventReminderMetadata(
            dataReader.IsDBNull(1) ? default : dataReader.GetString(1),
            dataReader.IsDBNull(2) ? default : dataReader.GetString(2),
            dataReader.IsDBNull(3) ? default(long?) : dataReader.GetInt64(3),
            dataReader.IsDBNull(4) ? default(long?) : dataReader.GetInt64(4),
            dataReader.IsDBNull(5) ? default(long?) : dataReader.GetInt64(5),
            dataReader.IsDBNull(6) ? default(long?) : dataReader.GetInt64(6));

        // The entity constructor does not take the identifier, so it is assigned after
        // construction. Without this step the item would keep its default Id.
        SetId(item, id);
        return item;
    }

    /// <summary>
    /// Creates a to retrieve a mapping of <see cref="CalendarEventReminderMetadataColumn"/> values to their
    /// database field name counterparts.
    /// </summary>
    /// <returns>The mapping <see cref="CalendarEventReminderMetadataColumn"/> values to database field name counterparts</returns>
    protected override Dictionary<CalendarEventReminderMetadataColumn, string> CreateMap() => new()
    {
        [CalendarEventReminderMetadataColumn.Id] = nameof(CalendarEventReminderMetadata.Id),
        [CalendarEventReminderMetadataColumn.ComponentIdentifier] = nameof(CalendarEventReminderMetadata.ComponentIdentifier),
        [CalendarEventReminderMetadataColumn.SnoozedReminders] = nameof(CalendarEventReminderMetadata.SnoozedReminders),
        [CalendarEventReminderMetadataColumn.LastReminder] = nameof(CalendarEventReminderMetadata.LastReminder),
        [CalendarEventReminderMetadataColumn.LastReminderEventOccurrence] = nameof(CalendarEventReminderMetadata.LastReminderEventOccurrence),
        [CalendarEventReminderMetadataColumn.NextReminder] = nameof(CalendarEventReminderMetadata.NextReminder),
        [CalendarEventReminderMetadataColumn.NextReminderEventOccurrence] = nameof(CalendarEventReminderMetadata.NextReminderEventOccurrence)
    };

    /// <summary>
    /// Gets the value of the corresponding <paramref name="item"/>'s property which is represented by
    /// the specified <paramref name="field"/> value.
    /// </summary>
    /// <param name="item">The <see cref="CalendarEventReminderMetadata"/> instance which retrieves the value from.</param>
    /// <param name="field">The <see cref="CalendarEventReminderMetadataColumn" /> value which identifies the corresponding property of <paramref name="item"/>
    /// to retrieve the value from.</param>
    /// <returns>An <see cref="object"/> value that represents the value of the corresponding property of <paramref name="item"/> which is
    /// identified by the specified <paramref name="field"/> value.</returns>
    protected override object GetValue(CalendarEventReminderMetadata item, CalendarEventReminderMetadataColumn field) => field switch
    {
        CalendarEventReminderMetadataColumn.ComponentIdentifier => item.ComponentIdentifier ?? (object) DBNull.Value,
        CalendarEventReminderMetadataColumn.SnoozedReminders => item.SnoozedReminders ?? (object) DBNull.Value,
        CalendarEventReminderMetadataColumn.LastReminder => item.LastReminder is { } lastReminder ? lastReminder : DBNull.Value,
        CalendarEventReminderMetadataColumn.LastReminderEventOccurrence => item.LastReminderEventOccurrence is { } lastReminderEventOccurrence ? lastReminderEventOccurrence : DBNull.Value,
        CalendarEventReminderMetadataColumn.NextReminder => item.NextReminder is { } nextReminder ? nextReminder : DBNull.Value,
        CalendarEventReminderMetadataColumn.NextReminderEventOccurrence => item.NextReminderEventOccurrence is { } nextReminderEventOccurrence ? nextReminderEventOccurrence : DBNull.Value,
        _ => throw new NotImplementedException($"Unsupported type {nameof(CalendarEventReminderMetadataColumn)}.{field}")
    };

    /// <summary>
    /// Sets item value based on the specified column value.
    /// </summary>
    /// <param name="item">The <see cref="CalendarEventReminderMetadata"/> instance which receives the value specified.</param>
    /// <param name="value">A <see cref="ColumnValue{TColumn}"/> value which represents a <see cref="CalendarEventReminderMetadataColumn"/> value
    /// and the value to set and a value indicating whether the item should be merged with the other non-specified fields.</param>
    protected override void Set(CalendarEventReminderMetadata item, in ColumnValue<CalendarEventReminderMetadataColumn> value) => CalendarEventReminderMetadataEntityDataExtensions.Set(item, in value);

    /// <summary>
    /// Adds the <paramref name="item"/> to the <paramref name="modificationGrouping"/> based on its modification state.
    /// </summary>
    /// <param name="item">The <see cref="CalendarEventReminderMetadata"/> instance to add to the <paramref name="modificationGrouping"/>.</param>
    /// <param name="modificationGrouping">The <see cref="ModificationGrouping{TColumn}"/> instance to which the <paramref name="item"/> will be added to.</param>
    protected override void AddToModificationGroups(CalendarEventReminderMetadata item, ModificationGrouping<CalendarEventReminderMetadataColumn> modificationGrouping)
    {
        // Bit n of the modified mask matches the column at index n in ColumnToIndexMap, so the
        // shifts from 1 through 6 must stay aligned with those indexes. Bit 0 belongs to Id, which
        // is never written back as a modified field.
        if (IsModified(item, 1 << 1))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.ComponentIdentifier, item.ComponentIdentifier);

        if (IsModified(item, 1 << 2))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.SnoozedReminders, item.SnoozedReminders);

        if (IsModified(item, 1 << 3))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.LastReminder, item.LastReminder);

        if (IsModified(item, 1 << 4))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.LastReminderEventOccurrence, item.LastReminderEventOccurrence);

        if (IsModified(item, 1 << 5))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.NextReminder, item.NextReminder);

        if (IsModified(item, 1 << 6))
            modificationGrouping.Add(item.Id, CalendarEventReminderMetadataColumn.NextReminderEventOccurrence, item.NextReminderEventOccurrence);
    }

    /// <summary>
    /// Returns the specified <paramref name="dbDataReader"/> as an <see cref="IDataReader"/> instance.
    /// </summary>
    /// <typeparam name="TDataReader">The type parameter that specifies the <see cref="IDataReader"/> type.</typeparam>
    /// <param name="dbDataReader">The database data reader instance to return as an <see cref="IDataReader"/> instance.</param>
    /// <param name="columnsToRead">A collection specifying the columns to read and will determine the field ordering when querying.</param>
    /// <returns>The specified <paramref name="dbDataReader"/> as an <see cref="IDataReader"/> instance.</returns>
    protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params CalendarEventReminderMetadataColumn[] columnsToRead) => dbDataReader;
}

/*
 * Reads and writes operation queue rows through the shared data repository base, which this class
 * supplies with table-specific details. These details are the table name, column-to-name and
 * column-to-ordinal maps, row materialisation, per-column value access and change tracking. The
 * constructor registers one prepared query at creation. Each lookup runs inside Read with an
 * execution context, either through that prepared command or through a query built per call. By
 * default caching and logging are turned on.
 */
using System.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Repositories;

[AutoGenerateRepository("OperationQueue")]
internal class OperationQueueRepository : DataRepository<OperationQueueItem, OperationQueueItemColumn>, IOperationQueueRepository
{
	/// <summary>
	/// Built lazily by ColumnToIndexMap and then reused for the lifetime of the repository.
	/// </summary>
	private Dictionary<OperationQueueItemColumn, int> columnToIndexMap;

	public OperationQueueRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.Caching | DataRepositoryOptions.Logging) : base(dataContext, options)
	{
		// The prepared command must be registered before any FindByKeyAndAboveId call, since that
		// call looks it up by name.
		CreatePrepareCommands();
	}

	private void CreatePrepareCommands()
	{
		// The two SqlParameter.Next placeholders bind in order, so callers must pass the key first
		// and the id second.
		var command = new QueryBuilder<OperationQueueItemColumn>()
			.Select(SelectPreparedCommandFields)
			.Where(OperationQueueItemColumn.Key, MatchOperator.Equal, SqlParameter.Next)
			.And()
			.Where(OperationQueueItemColumn.Id, MatchOperator.GreaterThan, SqlParameter.Next)
			.Build();

		AddPreparedCommand(nameof(FindByKeyAndAboveId), command);
	}

	public IReadOnlyList<OperationQueueItem> FindByKeyAndAboveId(string key, ulong id)
	{
		// Returns rows with this key whose Id is strictly greater than id. For example, id 10
		// returns rows 11 and above, never row 10 itself.
		return Read(ce => ExecuteReadPreparedCommand(nameof(FindByKeyAndAboveId), ce, [key, id]));
	}

	public IReadOnlyList<OperationQueueItem> FindByKeyAndIds(
		string key,
		IEnumerable<ulong> entityIds,
		OperationQueueItemType itemType)
	{
		return Read(executionContext =>
		{
			// The query is rebuilt on every call because the IN list length varies with entityIds.
			// The command is disposed once the read finishes.
			var command = new QueryBuilder<OperationQueueItemColumn>()
				.Select(AllFields)
				.Where(OperationQueueItemColumn.Key, MatchOperator.Equal, key)
				.And().WhereIn(OperationQueueItemColumn.EntityId, entityIds.Select(x=>(object)x).ToList())
				.And().Where(OperationQueueItemColumn.ItemType, MatchOperator.Equal, (int)itemType)
				.Build();

			using var dataCommand = CreateCommand(executionContext, command);
			return ExecuteReadCommand(dataCommand, executionContext);
		});
	}

protected override Dictionary<OperationQueueItemColumn, int> ColumnToIndexMap
{
	get
	{
		if (columnToIndexMap == null)
		{
			// Ordinals must match the column order that CreateItem reads: Id at 0, EntityId at 1,
			// ItemType at 2, Key at 3 and Value at 4.
			columnToIndexMap = new Dictionary<OperationQueueItemColumn, int>
			{	
				{OperationQueueItemColumn.Id, 0},
				{OperationQueueItemColumn.EntityId, 1},
				{OperationQueueItemColumn.ItemType, 2},
				{OperationQueueItemColumn.Key, 3},
				{OperationQueueItemColumn.Value, 4}
			};
		}

		return columnToIndexMap;
	}
}
	/// <summary>
	/// Returns unique id representing column
	/// </summary>
	/// <param name="column"></param>
	/// <returns></returns>
	protected override ulong GetColumnValue(OperationQueueItemColumn column) => (ulong) column;
	
	/// <summary>
	/// Returns column representing unique id
	/// </summary>
	/// <param name="column"></param>
	/// <returns></returns>
	protected override OperationQueueItemColumn GetColumnByValue(ulong column) => (OperationQueueItemColumn) column;
	
	/// <summary>
	/// The name of the table that this repository reads from and writes to.
	/// </summary>
	protected override string TableName => "OperationQueue";

	/// <summary>
	/// Creates <see cref="OperationQueueItem"/> from data reader.
	/// </summary>
	/// <param name="id">The item's unique identifier.</param>
	/// <param name="dataReader">The <see cref="IDataReader"/> instance.</param>
	/// <returns>Entity instance</returns>
	protected override OperationQueueItem CreateItem<TDataReader>(ulong id, TDataReader dataReader)
	{
		// Ordinal 0 holds the Id, which arrives separately as id and is applied by SetId. EntityId
		// is read as Int64 and cast to ulong, and a database null in Key or Value becomes a null
		// string.
		var item = new OperationQueueItem
		(
			(ulong)dataReader.GetInt64(1),
			(OperationQueueItemType)dataReader.GetInt32(2),
			!dataReader.IsDBNull(3) ? dataReader.GetString(3) : null,
			!dataReader.IsDBNull(4) ? dataReader.GetString(4) : null
		);
		
		// The constructor takes no id, so the id is attached afterwards and the item only becomes
		// identifiable after this call.
		SetId(item, id);
		
		return item;
	}

	protected override Dictionary<OperationQueueItemColumn, string> CreateMap() =>
		new()
		{
			{OperationQueueItemColumn.Id, nameof(OperationQueueItem.Id)},
			{OperationQueueItemColumn.EntityId, nameof(OperationQueueItem.EntityId)},
			{OperationQueueItemColumn.ItemType, nameof(OperationQueueItem.ItemType)},
			{OperationQueueItemColumn.Key, nameof(OperationQueueItem.Key)},
			{OperationQueueItemColumn.Value, nameof(OperationQueueItem.Value)},
		};

	protected override object GetValue(OperationQueueItem item, OperationQueueItemColumn field)
	{
		switch (field)
		{
			case OperationQueueItemColumn.EntityId:
				return item.EntityId;
			case OperationQueueItemColumn.ItemType:
				return item.ItemType;
			case OperationQueueItemColumn.Key:
				// A null Key or Value is sent to the database as DBNull.Value, which matches the
				// null check in CreateItem.
				return item.Key ?? (object)DBNull.Value;
			case OperationQueueItemColumn.Value:
				return item.Value ?? (object)DBNull.Value;
			default:
				// Id has no case here, so asking for its value throws like any other unsupported
				// column.
				throw new NotImplementedException($"Unsupported type {nameof(OperationQueueItemColumn)}.{field}");
		}
	}
	
	protected override void Set(OperationQueueItem item, in ColumnValue<OperationQueueItemColumn> value)
	{
		// Delegates to the entity's own Set extension, which holds the per-column casting.
		item.Set(value);
	}

	protected override void AddToModificationGroups(OperationQueueItem item, ModificationGrouping<OperationQueueItemColumn> modificationGrouping)
	{
		// Each changed column is recorded against the item's Id, so an update writes only the
		// fields that were modified.
		if (IsModified(item, (ulong)OperationQueueItemColumn.EntityId))
		{
			modificationGrouping.Add(item.Id, OperationQueueItemColumn.EntityId, item.EntityId);
		}
		if (IsModified(item, (ulong)OperationQueueItemColumn.ItemType))
		{
			modificationGrouping.Add(item.Id, OperationQueueItemColumn.ItemType, item.ItemType);
		}
		if (IsModified(item, (ulong)OperationQueueItemColumn.Key))
		{
			modificationGrouping.Add(item.Id, OperationQueueItemColumn.Key, item.Key);
		}
		if (IsModified(item, (ulong)OperationQueueItemColumn.Value))
		{
			modificationGrouping.Add(item.Id, OperationQueueItemColumn.Value, item.Value);
		}
	}
	
	/// <summary>
	/// Returns the given reader unchanged and ignores columnsToRead.
	/// </summary>
	protected override IDataReader CreateDataReader<TDataReader>(TDataReader dbDataReader, params OperationQueueItemColumn[] columnsToRead) => dbDataReader;
}

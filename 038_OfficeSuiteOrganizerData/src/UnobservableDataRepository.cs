/*
 * Base for repositories with no change hooks. Every insert, modify and remove hook of
 * DataRepository is overridden as an empty sealed method, so derived classes cannot add behavior
 * there, and the removal hook returns null ids and a null context. Deleting by ids is added: one
 * DELETE statement with the ids written inline runs inside Write, and the ids are then dropped
 * from the cache when caching is enabled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Data;

public abstract class UnobservableDataRepository<T, TColumn> : DataRepository<T, TColumn>, IUnobservableDataRepository<T, TColumn>, IDataRepository<T, TColumn>, IDataRepository<T>, IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : DataItem where TColumn : Enum
{
	protected UnobservableDataRepository(DataContext dataContext, DataRepositoryOptions options = DataRepositoryOptions.None)
		: base(dataContext, options)
	{
	}

	protected UnobservableDataRepository(DataContext dataContext, SharedCache sharedCache, DataRepositoryOptions options = DataRepositoryOptions.None)
		: base(dataContext, sharedCache, options)
	{
	}

	/// <summary>
	/// Writes the ids into the SQL text itself, through SqlStringFactory, so the statement has no
	/// parameters. For the ids 3 and 7 it reads DELETE FROM the table WHERE the id column IN a list
	/// of 3 and 7, ending with a semicolon.
	/// </summary>
	public string CreateDeleteWhereInCommand(IReadOnlyList<ulong> ids)
	{
		StringBuilder stringBuilder = new StringBuilder(200);
		stringBuilder.Append("DELETE");
		stringBuilder.Append(' ');
		stringBuilder.Append("FROM");
		SqlStringFactory.AppendTableName(stringBuilder, TableName, true, false);
		SqlStringFactory.AppendWhere(stringBuilder);
		SqlStringFactory.AppendColumnName(stringBuilder, FieldsToColumnNameMap[IdColumn], false, true);
		stringBuilder.Append("IN");
		SqlStringFactory.AppendInValues(stringBuilder, ids, leadingWhiteSpace: true);
		stringBuilder.Append(';');
		return stringBuilder.ToString();
	}

	public void Delete(IReadOnlyList<ulong> ids)
	{
		Write(delegate(IExecutionContext executionContext)
		{
			// The ids are written into the IN list, so the command takes no parameters.
			using (DataCommand dataCommand = CreateCommand(executionContext, CreateDeleteWhereInCommand(ids), 0))
			{
				executionContext.ExecuteNonQuery(dataCommand);
			}
			// The cache is cleared only after the statement has run without throwing, so a failed
			// delete leaves the cached items in place.
			if (CacheEnabled)
			{
				RemoveFromCache(ids);
			}
		});
	}

	protected sealed override void OnAddedItemsCommitted(IReadOnlyList<T> items)
	{
	}

	protected sealed override void OnModifyingItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, out object context)
	{
		context = null;
	}

	protected sealed override void OnModifedItemsCommitted(Dictionary<ulong, List<ColumnValue<TColumn>>> values, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
	{
	}

	/// <summary>
	/// Out parameters must be assigned, and both are set to null.
	/// </summary>
	protected sealed override void OnRemovingItemsInTransaction(IReadOnlyList<T> items, out IReadOnlyList<ulong> ids, out object context)
	{
		ids = null;
		context = null;
	}

	protected sealed override void OnRemovedItemsCommitted(IReadOnlyList<ulong> ids, object context)
	{
	}

	/// <summary>
	/// Ids added through an attachment trigger nothing here either.
	/// </summary>
	internal sealed override void OnAddedItemIdsAsAttached(IReadOnlyList<ulong> ids)
	{
	}

	protected sealed override void OnAddedItemsInTransaction(IReadOnlyList<T> items)
	{
	}

	protected sealed override void OnModifedItemsInTransaction(Dictionary<ulong, List<ColumnValue<TColumn>>> groupByItemId, Dictionary<TColumn, NullableDictionary<object, List<ulong>>> groupByColumn, Dictionary<TColumn, List<ulong>> groupIdsByColumn, object context)
	{
	}

	protected sealed override void OnRemovedItemsInTransaction(IReadOnlyList<ulong> ids, object context)
	{
	}
}

/*
 * Defines the repository contract in two layers. The first works on whole items by id, with a
 * single-item and a batch form of insert, update, delete and find, and it can enumerate every
 * item. The second is typed by an enum of columns and adds lookups by one or two column values, IN
 * and NOT IN lists, id-only queries and partial reads that name the columns to load.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Data;

public interface IDataRepository<T> : IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : class, IDataItem
{
	void Update(IReadOnlyList<T> items);

	void Update(T item);

	void Insert(IReadOnlyList<T> items);

	void Insert(T item);

	void Delete(IReadOnlyList<T> items);

	void Delete(T item);

	IEnumerable<T> AsEnumerable();

	IReadOnlyList<T> Find(IReadOnlyList<ulong> ids);

	T Find(ulong id);
}
/// <summary>
/// TColumn is an enum, so queries name columns by enum value rather than by string.
/// </summary>
public interface IDataRepository<T, TColumn> : IDataRepository<T>, IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : class, IDataItem where TColumn : Enum
{
	IReadOnlyList<T> Find(TColumn column, object value);

	IReadOnlyList<T> Find(TColumn column1, object value1, LogicalOperator logicalOperator, TColumn column2, object value2);

	IReadOnlyList<T> FindWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values);

	IReadOnlyList<T> FindPartial(IReadOnlyList<ulong> ids, IReadOnlyList<TColumn> readColumns);

	IReadOnlyList<T> FindPartial(TColumn column, object value, IReadOnlyList<TColumn> readColumns);

	IReadOnlyList<T> FindPartialWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values, IReadOnlyList<TColumn> readColumns);

	IReadOnlyList<T> GetAllPartial(IReadOnlyList<TColumn> readColumns);

	IReadOnlyList<ulong> GetAllIds();

	IReadOnlyList<ulong> FindIds(TColumn column, object value);

	IReadOnlyList<ulong> FindIdsWhereIn<TValue>(TColumn column, IReadOnlyList<TValue> values);

	IReadOnlyList<ulong> FindIdsWhereNotIn<TValue>(TColumn column, IReadOnlyList<TValue> values);
}

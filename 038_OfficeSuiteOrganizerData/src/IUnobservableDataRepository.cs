/*
 * A column-typed repository that can also delete rows by their ids alone, without loading the
 * items first.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

public interface IUnobservableDataRepository<T, TColumn> : IDataRepository<T, TColumn>, IDataRepository<T>, IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : class, IDataItem where TColumn : Enum
{
	void Delete(IReadOnlyList<ulong> ids);
}

/*
 * A column-typed repository that raises events carrying the ids of added, modified and removed
 * items, plus an event raised while items are being removed.
 */
using System;

namespace OfficeSuite.Organizer.Data;

public interface IObservableDataRepository<T, TColumn> : IDataRepository<T, TColumn>, IDataRepository<T>, IAttachTarget, IRepository, IDataSource, INextUniqueIdProvider where T : class, IDataItem where TColumn : Enum
{
	event EventHandler<DataItemsChangedEventArgs<TColumn>> ModifiedItemIds;

	event EventHandler<DataItemIdsEventArgs> AddedItemIds;

	event EventHandler<DataItemIdsEventArgs> RemovingItemIds;

	event EventHandler<DataItemIdsEventArgs> RemovedItemIds;
}

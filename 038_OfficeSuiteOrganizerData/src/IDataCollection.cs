/*
 * A collection of entities that reports whether it is materialized and keeps the items removed
 * from it until ClearRemovedItems is called.
 */
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Data;

public interface IDataCollection<TEntity> : ICollection<TEntity>, IEnumerable<TEntity>, IEnumerable
{
	bool IsMaterialized { get; }

	List<TEntity> RemovedItems { get; }

	void ClearRemovedItems();

	bool HasRemovedItems { get; }

	CollectionState<TEntity> GetCollectionState();
}

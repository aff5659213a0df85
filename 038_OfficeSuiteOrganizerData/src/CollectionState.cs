/*
 * Keeps three lists of entities of one type (new, updated and deleted) and shows each as a
 * read-only view. Merge appends another state's lists onto these.
 */
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Data;

public class CollectionState<TEntity>
{
    private readonly List<TEntity> newEntities = [];
    private readonly List<TEntity> updatedEntities = [];
    private readonly List<TEntity> deletedEntities = [];

    public CollectionState() { }

    /// <summary>
    /// Each sequence is copied with ToList, so later changes to the source sequences do not reach
    /// this state. A null argument makes ToList throw.
    /// </summary>
    public CollectionState(
        IEnumerable<TEntity> newEntities,
        IEnumerable<TEntity> updatedEntities,
        IEnumerable<TEntity> deletedEntities)
    {
        this.newEntities = newEntities.ToList();
        this.updatedEntities = updatedEntities.ToList();
        this.deletedEntities = deletedEntities.ToList();
    }

    public IReadOnlyList<TEntity> NewEntities => newEntities;

    public IReadOnlyList<TEntity> UpdatedEntities => updatedEntities;

    public IReadOnlyList<TEntity> DeletedEntities => deletedEntities;

    /// <summary>
    /// Items are appended in order and duplicates are not removed. An entity that both states hold
    /// appears twice. The properties return these same lists, so views read earlier also show the
    /// merged items.
    /// </summary>
    public void Merge(CollectionState<TEntity> collection)
    {
        newEntities.AddRange(collection.newEntities);
        updatedEntities.AddRange(collection.updatedEntities);
        deletedEntities.AddRange(collection.deletedEntities);
    }
}

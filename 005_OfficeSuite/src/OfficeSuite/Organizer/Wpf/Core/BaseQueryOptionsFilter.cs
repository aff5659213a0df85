/*
 * Applies the same QueryOptions rules as BaseQueryBuilder to entities already in memory, with
 * subclasses supplying one predicate per condition. Each entity is checked for not-deleted first,
 * then item ids, search ids, folder ids and the unread and flagged columns, and checking stops at
 * the first failure. Matching entities are returned in input order in a new list.
 */
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Core;

public abstract class BaseQueryOptionsFilter<TEntity> : IQueryOptionsFilter<TEntity>
{
    protected abstract bool ItemIdsFilter(TEntity entity, QueryOptions options);
    protected abstract bool SearchItemIdsFilter(TEntity entity, QueryOptions options);
    protected abstract bool FolderIdsFilter(TEntity entity, HashSet<ulong> folderIds);
    protected abstract bool IsNotDeletedFilter(TEntity entity);
    protected abstract bool IsUnreadFilter(TEntity entity);
    protected abstract bool IsFlaggedFilter(TEntity entity);
    
    public IReadOnlyList<TEntity> Filter(IEnumerable<TEntity> entities, QueryOptions options, bool includeFilterColumns)
    {
        var filteredEntities = new List<TEntity>();
        foreach (TEntity entity in entities)
        {
            if (Filter(entity, options, includeFilterColumns))
            {
                filteredEntities.Add(entity);
            }
        }
        return filteredEntities;
    }
    
    private bool Filter(TEntity entity, QueryOptions options, bool includeFilterColumns)
    {
        // Deleted entities are rejected before any option is looked at; this check runs whatever
        // the options hold.
        bool matches = IsNotDeletedFilter(entity);

        if (matches)
        {
            if (options.ItemIds?.Any() == true)
            {
                matches &= ItemIdsFilter(entity, options);
            }
        }

        if (matches)
        {
            // As in BaseQueryBuilder, an empty but non-null SearchItemIds list still applies its
            // predicate.
            if (options.SearchItemIds != null)
            {
                matches &= SearchItemIdsFilter(entity, options);
            }
        }

        if (matches)
        {
            if (options.FolderIds?.Any() == true)
            {
                matches &= FolderIdsFilter(entity, options.FolderIds);
            }
        }

        // Example: Columns IsUnread | IsFlagged with includeFilterColumns false ignores both, so
        // read and unflagged entities still match.
        if (matches && (options.Columns != FilterColumns.None))
        {
            if (includeFilterColumns)
            {
                if (options.Columns.HasFlag(FilterColumns.IsUnread))
                {
                    matches &= IsUnreadFilter(entity);
                }

                if (options.Columns.HasFlag(FilterColumns.IsFlagged))
                {
                    matches = matches && IsFlaggedFilter(entity);
                }
            }
        }

        return matches;
    }
}

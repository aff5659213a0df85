/*
 * Assembles a WHERE condition from QueryOptions by asking subclasses for one fragment per active
 * condition and joining the non-empty fragments with AND. Subclasses decide the syntax, while the
 * choice and order of conditions stay here.
 */
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Interfaces;

namespace OfficeSuite.Organizer.Wpf.Core;

public abstract class BaseQueryBuilder : IQueryBuilder
{
    protected abstract string BuildWhereForItemIds(IEnumerable<ListItemId> itemIds);
    protected abstract string BuildWhereForSearchItemIds(IEnumerable<ListItemId> searchItemIds);
    protected abstract string BuildWhereForFolderIds(IEnumerable<ulong> folderIds);
    protected abstract string BuildWhereForIsNotDeleted();
    protected abstract string BuildWhereForIsUnread();
    protected abstract string BuildWhereForIsFlagged();
    
    public string BuildWhere(QueryOptions options, bool includeFilterColumns)
    {
        List<string> andParts = new List<string>();

        if (options.ItemIds?.Any() == true)
        {
            andParts.Add(BuildWhereForItemIds(options.ItemIds));
        }

        // Checked only for null, so an empty but non-null list still adds its fragment, unlike
        // ItemIds and FolderIds.
        if (options.SearchItemIds != null) // search in all mails
        {
            andParts.Add(BuildWhereForSearchItemIds(options.SearchItemIds));
        }

        if (options.FolderIds?.Any() == true)
        {
            andParts.Add(BuildWhereForFolderIds(options.FolderIds));
        }

        andParts.Add(BuildWhereForIsNotDeleted());

        if (options.Columns != FilterColumns.None)
        {
            if (includeFilterColumns)
            {
                if (options.Columns.HasFlag(FilterColumns.IsUnread))
                {
                    andParts.Add(BuildWhereForIsUnread());
                }

                if (options.Columns.HasFlag(FilterColumns.IsFlagged))
                {
                    andParts.Add(BuildWhereForIsFlagged());
                }
            }
        }

        // Fragments are joined as given, without extra parentheses. Example: FolderIds {3},
        // Columns IsUnread and includeFilterColumns true give folder AND not-deleted AND unread.
        // When every fragment is empty, the result is an empty string.
        return string.Join(" AND ", andParts.Where(x => !string.IsNullOrEmpty(x)));
    }
}

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    /// <summary>
    /// The filter of one account's query, made from a list's options: its folders, the items asked
    /// for and the items that its search matched. Null SearchItemIds applies no search filter.
    /// </summary>
    public class QueryOptions
    {
        public QueryOptions(FilterColumns columns, IEnumerable<ulong> folderIds, IEnumerable<ListItemId> itemIds, IEnumerable<ListItemId> searchItemIds)
        {
            Columns = columns;
            FolderIds = folderIds == null ? null : new HashSet<ulong>(folderIds);
            ItemIds = itemIds;
            SearchItemIds = searchItemIds;
        }

        public FilterColumns Columns { get; }

        public HashSet<ulong> FolderIds { get; }

        public IEnumerable<ListItemId> ItemIds { get; }

        public IEnumerable<ListItemId> SearchItemIds { get; }

        /// <summary>
        /// The ids of ItemIds, only those of the given list item type when one is named.
        /// </summary>
        public HashSet<ulong> GetItemIds(int? type = null) => Ids(ItemIds, type);

        /// <summary>
        /// The ids of SearchItemIds, only those of the given list item type when one is named.
        /// </summary>
        public HashSet<ulong> GetSearchItemIds(int? type = null) => Ids(SearchItemIds, type);

        private static HashSet<ulong> Ids(IEnumerable<ListItemId> items, int? type)
        {
            return new HashSet<ulong>((items ?? Enumerable.Empty<ListItemId>()).Where(x => type == null || x.Type == type).Select(x => (ulong)x.Id));
        }
    }
}

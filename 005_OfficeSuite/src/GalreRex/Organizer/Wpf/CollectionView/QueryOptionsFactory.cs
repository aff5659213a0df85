using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Core.Data;
using GalreRex.Organizer.Wpf.Core;

namespace GalreRex.Organizer.Wpf.CollectionView;

public static class QueryOptionsFactory
{
    public static QueryOptions CreateQueryOptions(Account account, ListQueryOptions listQueryOptions,
        IEnumerable<ListItemId> messageIds,
        IEnumerable<ListItemId>? searchMessageIds = null)
    {
        // Only folders whose Account == the given account are included, so folders of other
        // accounts in listQueryOptions are dropped. searchMessageIds is passed through and may be
        // null.
        QueryOptions queryOptions = new QueryOptions(
            listQueryOptions.Columns,
            listQueryOptions.AccountFolders
                .Where(x => x.Account == account)
                .Select(x => x.FolderId), messageIds, searchMessageIds);

        return queryOptions;
    }
}

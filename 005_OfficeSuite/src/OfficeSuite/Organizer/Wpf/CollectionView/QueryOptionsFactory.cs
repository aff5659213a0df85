/*
 * Builds a QueryOptions from the list's columns and only those folder ids whose Account equals the
 * given account, passing the message ids and the optional search ids through as given.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.CollectionView;

public class QueryOptionsFactory
{
    public static QueryOptions CreateQueryOptions(Account account, ListQueryOptions listQueryOptions,
        IEnumerable<ListItemId> messageIds,
        IEnumerable<ListItemId> searchMessageIds = null)
    {
        QueryOptions queryOptions = new QueryOptions(
            listQueryOptions.Columns,
            listQueryOptions.AccountFolders
                .Where(x => x.Account == account)
                .Select(x => x.FolderId), messageIds, searchMessageIds);

        return queryOptions;
    }
}

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Calendar.Wpf;

/// <summary>
/// WHERE fragments for the appointment store's sorted query (its events are [app]; the query
/// itself already leaves deleted events out), as CalendarQueryOptionsFilter tests them in memory.
/// </summary>
internal class CalendarQueryBuilder : BaseQueryBuilder
{
    protected override string BuildWhereForItemIds(IEnumerable<ListItemId> itemIds) => IdIn(itemIds);

    protected override string BuildWhereForSearchItemIds(IEnumerable<ListItemId> searchItemIds) => IdIn(searchItemIds);

    protected override string BuildWhereForFolderIds(IEnumerable<ulong> folderIds) =>
        "[app].[FolderId] IN (" + string.Join(",", folderIds) + ")";

    protected override string BuildWhereForIsNotDeleted() => string.Empty;

    protected override string BuildWhereForIsUnread() => string.Empty;

    protected override string BuildWhereForIsFlagged() => string.Empty;

    private static string IdIn(IEnumerable<ListItemId> ids) =>
        "[app].[Id] IN (" + string.Join(",", ids.Select(x => x.Id)) + ")";
}

/*
 * Decides for each appointment whether it matches a query: by the requested item ids, the
 * search-result ids, the folder ids and a not-deleted check, while the unread and flagged tests
 * pass every appointment.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.Wpf;

internal class CalendarQueryOptionsFilter : BaseQueryOptionsFilter<AppointmentLight>
{
    protected override bool ItemIdsFilter(AppointmentLight entity, QueryOptions options)
    {
        return options.GetItemIds().Contains(entity.Id);
    }
    protected override bool SearchItemIdsFilter(AppointmentLight entity, QueryOptions options)
    {
        return options.GetSearchItemIds().Contains(entity.Id);
    }
    protected override bool FolderIdsFilter(AppointmentLight entity, HashSet<ulong> folderIds)
    {
        // Matches the appointment's FolderId, not its Id, against the given set.
        return folderIds.Contains(entity.FolderId);
    }
    protected override bool IsNotDeletedFilter(AppointmentLight entity)
    {
        // An item with the Deleted flag counts as deleted, whatever other sync flags it
        // carries.
        return !entity.SyncFlag.HasFlag(SyncFlag.Deleted);
    }
    protected override bool IsUnreadFilter(AppointmentLight entity)
    {
        // Always true, so an unread or flagged filter never narrows calendar results.
        return true;
    }
    protected override bool IsFlaggedFilter(AppointmentLight entity)
    {
        return true;
    }
}

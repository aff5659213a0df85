/*
 * Exposes the schedule view's active account, plus the active folder's id and read-only state.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;

public interface IScheduleViewAccountContext
{
    bool IsFolderReadOnly { get; }

    ulong ActiveFolderId { get; }

    Account ActiveAccount { get; set; }
}

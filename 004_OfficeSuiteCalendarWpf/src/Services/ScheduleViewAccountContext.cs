/*
 * Tracks which account and calendar folder the schedule view is working in. Setting the active
 * account also switches the active folder to that account's default folder. Each real change of
 * folder id raises ActiveFolderIdChanged. IsFolderReadOnly reads the current account and folder
 * back through the application to decide whether new events may be created.
 */
namespace OfficeSuite.Calendar.Wpf.Services;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;

internal class ScheduleViewAccountContext : IScheduleViewCalendarActiveFolderContext, IScheduleViewAccountContext
{
    protected readonly ICalendarApplication application;
    private ulong activeFolderId;
    private Account activeAccount = null!;

    public ScheduleViewAccountContext(ICalendarApplication application)
    {
        this.application = application;
    }

    /// <summary>
    /// Treated as read-only whenever the folder cannot be found, including when the account has no
    /// calendar account.
    /// </summary>
    public bool IsFolderReadOnly
    {
        get
        {
            var account = this.application.GetAccount<ICalendarAccount>(this.ActiveAccount);
            var folder = account?.Folders.GetFolder(this.ActiveFolderId);

            if (folder is not null)
                return !folder.CanCreateEvents();

            return true;
        }
    }

    public ulong ActiveFolderId
    {
        get => this.activeFolderId;

        protected set
        {
            // Assigning the same id again raises no event.
            if (this.activeFolderId != value)
            {
                this.activeFolderId = value;
                this.ActiveFolderIdChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public Account ActiveAccount
    {
        get => this.activeAccount;

        set
        {
            // If the new account has no calendar account or no default folder, the previous folder
            // id is kept. A default folder with the same id as the current one raises no event.
            this.activeAccount = value;

            var calendarAccount = this.application.GetAccount<ICalendarAccount>(this.ActiveAccount);
            if (calendarAccount is not null)
            {
                var folder = calendarAccount.Folders.GetDefaultFolder();
                if (folder is not null)
                    this.ActiveFolderId = folder.Id;
            }
        }
    }

    public event EventHandler? ActiveFolderIdChanged;

    public void SetActiveFolderId(ulong folderId)
    {
        this.ActiveFolderId = folderId;
    }
}

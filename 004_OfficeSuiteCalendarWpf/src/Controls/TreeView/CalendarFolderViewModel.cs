using System;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using UserPrivileges = GalreRex.Dav.Domain.Enums.UserPrivileges;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

/// <summary>
/// One calendar in the tree. Renaming and deleting need a calendar on the server that the user
/// may write to (its privileges, which SetUserPrivilages refreshes); the default calendar is never
/// deleted.
/// </summary>
public class CalendarFolderViewModel : CalendarAccountItemViewModel
{
    private readonly Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory;
    private UserPrivileges userPrivileges;

    public CalendarFolderViewModel(ILogger logger,
        IObserver<TreeEventArgs> treeObserver,
        ICalendarApplication application,
        Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory,
        ICalendarAccount calendarAccount,
        bool isObserverEnabled,
        Folder folder)
        : base(logger, application, calendarAccount, treeObserver, isObserverEnabled, folder)
    {
        this.calendarFolderViewModelFactory = calendarFolderViewModelFactory;
        userPrivileges = folder.UserPrivileges;
        Name = folder.Name;
        IsLocal = folder.Local;
        CanCreateEvents = folder.CanCreateEvents();
        IsNonDefaultGmail = folder.IsNonDefaultGmail(application.GetMailAddress(calendarAccount.Account));
    }

    public bool CanCreateEvents { get; }

    public bool IsNonDefaultGmail { get; }

    public override bool IsLocal { get; protected set; }

    public override bool IsEditable => !IsLocal && userPrivileges.HasFlag(UserPrivileges.Write);

    public override bool IsDeletable => IsEditable && CalendarAccount.CanManipulateFolders && !IsDefaultCalendar;

    public void SetUserPrivilages(UserPrivileges userPrivileges)
    {
        this.userPrivileges = userPrivileges;

        RaisePropertyChanged(nameof(IsEditable));
        RaisePropertyChanged(nameof(IsDeletable));
    }

    /// <summary>
    /// Stores the new colour on the folder (and syncs it) and shows it.
    /// </summary>
    public void ChangeColor(string color)
    {
        var storedFolder = CalendarAccount.Folders.GetFolder(Id);
        if (storedFolder != null)
        {
            storedFolder.Color = color;
            UpdateFolder(storedFolder);
        }

        FolderColor = color;
    }

    public void Delete()
    {
        CalendarAccount.Folders.DeleteFolderAndSubfolders(Id, false);
        ExecuteCommandQueue();
    }

    protected override AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, IFolder childFolder)
    {
        // Children inherit this node's observer setting and the stored check state.
        var viewModel = calendarFolderViewModelFactory(CalendarAccount, childFolder as Folder, isTreeObserverEnabled);
        viewModel.IsChecked = childFolder.IsChecked;
        return viewModel;
    }
}

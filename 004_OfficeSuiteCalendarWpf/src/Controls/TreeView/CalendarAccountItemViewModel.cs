using System;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

/// <summary>
/// Base view model for calendar tree items: the calendar folder's colour, order, default flag and
/// principal, which the tree sorts and shows by.
/// </summary>
public abstract class CalendarAccountItemViewModel : AccountItemViewModel
{
    protected bool isTreeObserverEnabled;
    private string folderColor;
    private int? orderIndex;
    private bool isDefaultCalendar;
    private bool isCurrentPrincipal;
    private string principalRoot;

    protected CalendarAccountItemViewModel(ILogger logger, ICalendarApplication application,
        ICalendarAccount calendarAccount, IObserver<TreeEventArgs> treeObserver,
        bool isTreeObserverEnabled, Folder folder)
        : base(logger, application, calendarAccount, treeObserver, folder)
    {
        CalendarAccount = calendarAccount;
        this.isTreeObserverEnabled = isTreeObserverEnabled;
        ParentFolderId = folder.ParentFolderId;
        folderColor = folder.Color;
        orderIndex = folder.OrderIndex;
        isDefaultCalendar = folder.DefaultCalendar.GetValueOrDefault();
        isCurrentPrincipal = folder.IsCurrentPrincipal;
        principalRoot = folder.PrincipalRoot;
    }

    public ICalendarAccount CalendarAccount { get; }

    public bool IsTreeObserverEnabled => isTreeObserverEnabled;

    public ulong? ParentFolderId { get; set; }

    public string FolderColor
    {
        get => folderColor;
        set => SetProperty(ref folderColor, value);
    }

    public int? OrderIndex
    {
        get => orderIndex;
        set => SetProperty(ref orderIndex, value);
    }

    public bool IsDefaultCalendar
    {
        get => isDefaultCalendar;
        set => SetProperty(ref isDefaultCalendar, value);
    }

    public bool IsCurrentPrincipal
    {
        get => isCurrentPrincipal;
        set => SetProperty(ref isCurrentPrincipal, value);
    }

    public string PrincipalRoot
    {
        get => principalRoot;
        set => SetProperty(ref principalRoot, value);
    }

    protected override bool GetTreeObserverEnabled() => isTreeObserverEnabled;

    protected override void UpdateFolder(IFolder folder)
    {
        // The server sync is started only when the local update reports a change.
        if (CalendarAccount.Folders.UpdateFolder(folder as Folder))
        {
            CalendarAccount.Commands.ExecuteSyncFolderClientToServerAsync(folder.Id, ExecutionPriority.Foreground).Forget(Logger);
        }
    }

    protected override void ExecuteCommandQueue()
    {
        CalendarAccount.Commands.ExecuteSyncFolderClientToServerAsync(Id, ExecutionPriority.Foreground).Forget(Logger);
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

/// <summary>
/// A node of the calendar tree: new calendars, deleting a calendar after the tree's confirmation,
/// and the tree's order (its comparer).
/// </summary>
public class CalendarAccountItemNode : AccountItemNode
{
    private readonly Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory;
    private readonly Func<IObserver<TreeEventArgs>, CalendarAccountItemViewModel, CalendarAccountItemNode> calendarAccountNodeFactory;

    public CalendarAccountItemNode(ILogger logger,
        IObserver<TreeEventArgs> treeObserver,
        CalendarAccountItemViewModel viewModel,
        IComparer<SharpTreeNode> comparer,
        Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory,
        Func<IObserver<TreeEventArgs>, CalendarAccountItemViewModel, CalendarAccountItemNode> calendarAccountNodeFactory)
        : base(logger, treeObserver, viewModel, comparer)
    {
        this.calendarFolderViewModelFactory = calendarFolderViewModelFactory;
        this.calendarAccountNodeFactory = calendarAccountNodeFactory;

        IsExpanded = viewModel.IsExpanded;
        if (!IsExpanded)
            EnsureLazyChildren();
    }

    public override bool IsCheckable => true;

    /// <summary>
    /// The calendar's check state is its view model's, which stores it and tells the tree (and so the schedule) of a change.
    /// </summary>
    public override bool? IsChecked
    {
        get => ViewModel.IsChecked;
        set => ViewModel.IsChecked = value;
    }

    public new CalendarAccountItemViewModel ViewModel => base.ViewModel as CalendarAccountItemViewModel;

    protected override string DropObjectFormat => "CalendarObjectData";

    protected override AccountItemNode CreateAccountItemNode(IObserver<TreeEventArgs> observer, AccountItemViewModel viewModel)
    {
        return calendarAccountNodeFactory(observer, viewModel as CalendarAccountItemViewModel);
    }

    protected override AccountItemViewModel CreateViewModel(IAccount account, Organizer.Common.Interfaces.IFolder folder)
    {
        return calendarFolderViewModelFactory(account as ICalendarAccount, folder as Folder, ViewModel.IsTreeObserverEnabled);
    }

    protected override Organizer.Common.Interfaces.IFolder CreateNewFolder()
    {
        return new Folder();
    }

    protected override void OnDeleteCommandExecuted()
    {
        if (ViewModel is CalendarFolderViewModel folderViewModel
            && AskForConfirmation(TreeEventType.DeleteCalendarPermanently, folderViewModel.Name))
        {
            folderViewModel.Delete();
            TreeObserver.OnNext(new TreeEventArgs { EventType = TreeEventType.CalendarFolderDeleted, Data = this });
        }
    }

    protected override void OnDeletePermanentlyCommandExecuted()
    {
        // Calendars have no recycle bin: both deletes are the same confirmed delete.
        OnDeleteCommandExecuted();
    }

    public override IDropContext GetDropContext(DragEventArgs eventArgs)
    {
        return new CalendarEventsDropContext();
    }

    /// <summary>
    /// Calendar nodes take no dropped items.
    /// </summary>
    protected override DropOptions GetDropOptions(object dropObject)
    {
        return new DropOptions(false, false);
    }

    public override int CompareTo(SharpTreeNode other)
    {
        return Comparer.Compare(this, other);
    }
}

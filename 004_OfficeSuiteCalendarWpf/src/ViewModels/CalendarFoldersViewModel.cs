/*
 * Backs the calendar folder tree: the constructor gets a calendar tree data source from the
 * factory and binds its selected item two-way to SelectedItem, so a node picked in the tree and a
 * SelectedItem set in code stay in step. Each real change of SelectedItem records the last
 * selected folder and opens that folder on its account in the background, logging any failure. A
 * separate VisibleRangeDataSource receives the month range through DataSourceVisibleRange, and its
 * data changes are re-announced as property changes. Account removal and folder creation events
 * keep LastSelectedFolder current and can move the selection to a newly created folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using MiraLor;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Wpf.Data;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Colors;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using WpfControl = OfficeSuite.Calendar.Wpf.Controls;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class CalendarFoldersViewModel : CalendarBaseViewModel
{
    /// <summary>
    /// Holds the bindings made in the constructor, which keeps the binding objects referenced for
    /// as long as this view model lives.
    /// </summary>
    private readonly List<IBinding> bindings = [];
    private ICalendarApplication application;
    private ObservableCollection<AccountItemViewModel> checkedCalendarAccountItems;
    private Controls.TreeView.CalendarAccountItemViewModel selectedItem;
    private DateTimeSpan dataSourceVisibleRange;
    private OfficeSuite.Framework.ILogger logger;
    /// <summary>
    /// Only non-null selections overwrite this value, so it outlives a cleared selection; within
    /// this class it is reset only when its account is being removed.
    /// </summary>
    private Controls.TreeView.CalendarAccountItemViewModel lastSelectedFolder;

    public CalendarFoldersViewModel(ICalendarApplication application, OfficeSuite.Framework.ILogger logger, Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory, AddCalendarPopupViewModel addCalendarPopupViewModel, ITimeChangedService timeChangedService, IOccurrenceLoader occurrenceLoader, ICalendarDatasetEventListener calendarDatasetEventListener) : base(timeChangedService)
    {
        this.application = application;
        this.logger = logger;

        DataSource = treeViewDataSourceFactory.Invoke(AccountType.Calendar);
        VisibleRangeDataSource = new(application, occurrenceLoader, calendarDatasetEventListener);
        VisibleRangeDataSource.DataChanged += VisibleRangeDataSource_DataChanged;
        ColorChangedCommand = new(OnColorChanged);
        AddCalendarPopupViewModel = addCalendarPopupViewModel;
        // The cast expects the factory to return a CalendarTreeViewDataSource for calendar
        // accounts, and GetFolder, GetFirstCheckedFolder and GetRoot repeat the same cast.
        var dataSource = DataSource as Controls.TreeView.CalendarTreeViewDataSource;
        // A selection made in the tree sets SelectedItem, whose setter opens the folder, and a
        // SelectedItem set from code moves the tree selection.
        bindings.Add(dataSource.BindProperty(p => p.SelectedCalendarAccountItemViewModel)
            .ToProperty(this, p => p.SelectedItem, Mode.TwoWay));
        // Subscribing through WeakEventManager means the application's event does not keep this
        // view model alive.
        WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", this.Application_AccountRemoving);
    }

    public DateTimeSpan DataSourceVisibleRange
    {
        set
        {
            // Outside month display the value is dropped: neither the field nor the data source is
            // updated.
            if (DisplayMode == DisplayMode.Month)
            {
                // The end is moved one day later, so a value ending at day 28 of the view is
                // stored and forwarded as ending at day 29.
                dataSourceVisibleRange = new(value.Start, value.End.AddDays(1));
                if (VisibleRangeDataSource is not null)
                {
                    VisibleRangeDataSource.VisibleRange = dataSourceVisibleRange;
                }
            }
        }
    }

    private void RaiseVisibleRangeDataSourceChanged()
        => this.RaisePropertyChanged(nameof(VisibleRangeDataSource));

    /// <summary>
    /// The VisibleRangeDataSource reference never changes, so a PropertyChanged for it is what
    /// makes bindings re-read its data.
    /// </summary>
    private void VisibleRangeDataSource_DataChanged(object sender, EventArgs e)
    {
        RaiseVisibleRangeDataSourceChanged();
    }

    public AddCalendarPopupViewModel AddCalendarPopupViewModel { get; }

    public DelegateCommand ColorChangedCommand { get; set; }

    public Organizer.Wpf.Controls.TreeView.ITreeViewDataSource DataSource { get; }

    public VisibleRangeDataSource VisibleRangeDataSource { get; }

    public ObservableCollection<AccountItemViewModel> CheckedCalendarAccountItems
    {
        get { return checkedCalendarAccountItems; }
        set { SetProperty(ref checkedCalendarAccountItems, value); }
    }

    public Controls.TreeView.CalendarAccountItemViewModel SelectedItem
    {
        get { return selectedItem; }
        // The folder opens only when the value actually changes, so setting the same item again
        // does not reopen it; a selected item is remembered as the last selected folder.
        set
        {
            if (SetProperty(ref selectedItem, value))
            {
                if (value is not null)
                {
                    LastSelectedFolder = value;
                }

                OpenFolder(value);
            }
        }
    }

    public Controls.TreeView.CalendarAccountItemViewModel LastSelectedFolder
    {
        get { return lastSelectedFolder; }
        set { SetProperty(ref lastSelectedFolder, value); }
    }

    private void OnColorChanged(object colorChange)
    {
        var dataToChange = colorChange as ChangeCalendarColorModel;
        var calendarFolderViewModel = dataToChange.CalendarFolderViewModel;
        var colorCode = dataToChange.CalendarFolderColor;

        // Codes found in the AppealingColors palette are applied unchanged, and any other code is
        // first converted with ToRGBAFromARGBHex.
        if (AppealingColors.HasColor(colorCode))
        {
            calendarFolderViewModel.ChangeColor(colorCode);
            return;
        }

        var androidColorName = ColorExtensions.ToRGBAFromARGBHex(colorCode);
        calendarFolderViewModel.ChangeColor(androidColorName);
    }

    /// <summary>
    /// The SelectedItem setter does not wait for the open to finish. The continuation runs only
    /// when the task faults and logs its exception.
    /// </summary>
    private void OpenFolder(Controls.TreeView.CalendarAccountItemViewModel accountItem)
        => OpenFolderAsync(accountItem).ContinueWith(t => logger.LogError(t.Exception), TaskContinuationOptions.OnlyOnFaulted);

    private async Task OpenFolderAsync(Controls.TreeView.CalendarAccountItemViewModel accountItem)
    {
        // A null item, such as a cleared selection, opens nothing. So does an item whose account
        // the application cannot resolve.
        if (accountItem is not null)
        {
            var account = this.application.GetAccount<ICalendarAccount>(accountItem.Account?.Account);

            if (account is not null)
            {
                await account.OpenFolder(accountItem.Id, default);
            }
        }
    }

    public Controls.TreeView.CalendarAccountItemViewModel GetFolder(Account account, ulong folderId)
    {
        return (DataSource as Controls.TreeView.CalendarTreeViewDataSource).GetFolder(account, folderId);
    }

    public Controls.TreeView.CalendarFolderViewModel GetFirstCheckedFolder(Account account)
    {
        return (DataSource as Controls.TreeView.CalendarTreeViewDataSource).GetFirstCheckedFolder(account);
    }

    /// <summary>
    /// Returns false and leaves the selection unchanged when the account has no checked folder.
    /// Otherwise the selection goes through the SelectedItem setter, which also opens the folder.
    /// </summary>
    public bool TrySelectFirstCheckedFolder(Account account)
    {
        var found = false;
        var folder = GetFirstCheckedFolder(account);
        if (folder is not null)
        {
            SelectedItem = folder;
            found = true;
        }

        return found;
    }

    public Controls.TreeView.CalendarAccountItemViewModel GetRoot(Account account)
    {
        return (DataSource as Controls.TreeView.CalendarTreeViewDataSource).GetRoot(account);
    }

    /// <summary>
    /// Works like TrySelectFirstCheckedFolder but selects the account's root node.
    /// </summary>
    public bool TrySelectRoot(Account account)
    {
        var found = false;
        var root = GetRoot(account);
        if (root is not null)
        {
            SelectedItem = root;
            found = true;
        }

        return found;
    }

    #region Events

    private void Application_AccountRemoving(object sender, AccountEventArgs e)
    {
        var account = this.application.GetAccount<ICalendarAccount>(e.Account);
        if (account is not null)
        {
            // Detaches the FolderCreated handler from the account that is going away.
            WeakEventManager<IAccount, FolderCreated<Organizer.Common.Interfaces.IFolder>>.RemoveHandler(account, "FolderCreated", this.CalendarAccount_FolderCreated);
        }

        // Clearing this keeps LastSelectedFolder from pointing at a node of the removed account,
        // which CalendarAccount_FolderCreated would otherwise still treat as the selected root.
        if (e.Account == LastSelectedFolder?.Account?.Account)
        {
            LastSelectedFolder = null;
        }
    }

    private void CalendarAccount_FolderCreated(object sender, FolderCreated<Organizer.Common.Interfaces.IFolder> e)
    {
        // The selection follows a new folder only when the last selection was an account root. The
        // folder must also be a Folder that can create events, the sender a calendar account, and
        // the tree must already hold a node for it; otherwise the selection stays as it is.
        if (LastSelectedFolder?.IsRoot == true)
        {
            if (e.Folder is Folder calendarFolder && calendarFolder.CanCreateEvents())
            {
                if (sender is ICalendarAccount account)
                {
                    var folder = this.GetFolder(account.Account, calendarFolder.Id);
                    if (folder is not null)
                    {
                        SelectedItem = folder;
                    }
                }
            }
        }
    }
    #endregion Events
}

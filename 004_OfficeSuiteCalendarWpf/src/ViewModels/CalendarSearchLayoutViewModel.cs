/*
 * Presents calendar search results as a virtual, sortable list and keeps the appointment selection
 * state in step with it. Load takes a search folder, copies its sort and filter settings, and
 * builds a CalendarSearchResultsViewModel through the injected factory. Assigning that model to
 * ListViewModel disposes the previous one and rebuilds Items from its VirtualItemSourceFactory.
 * Selection changes and item data updates are sent through the dispatcher to UpdateSelection,
 * which rebuilds AppointmentSelectionViewModel from the selected appointments. AskForConfirmation
 * gates commands on group items behind a dialog that the user can turn off for good.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuareFen.Wpf;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.DataVirtualization;
using OfficeSuite.Calendar.Wpf.Enums;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Data;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Calendar.Wpf.ViewModels;

public class CalendarSearchLayoutViewModel : LayoutViewModelBase2, IConfirmable, ISortTypeProvider, ISortDirectionProvider, IVirtualItemsProvider
{
    private readonly ICalendarApplication application;
    private readonly Func<SearchFolder, SortDirection, SortType, CalendarSearchResultsViewModel> calendarSearchViewModelFactory;
    private readonly IInputOutputService inputOutputService;
    private readonly IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory;

    private VirtualItemSelection selection;
    private CalendarSearchResultsViewModel listViewModel;
    private AppointmentSelectionViewModel appointmentSelectionViewModel;

    protected override void InstantiateCommands()
    {
        base.InstantiateCommands();
    }

    /// <summary>
    /// Returns true unless group rows are selected, confirmation is still enabled and the user
    /// answers anything other than Yes. When the user answers Yes with the checkbox ticked, the
    /// setting is saved, so later calls return true without showing the dialog.
    /// </summary>
    public async Task<bool> AskForConfirmation()
    {
        var isConfirmed = true;
        if (Selection.HasSelectedGroups && !application.Settings.DisableConfirmationForCommandExecutionOnGroupItems)
        {
            var result = await ConfirmGroupItemCommandInteraction.RaiseAsync(null);
            if (result.MessageBoxResult == MessageBoxResult.Yes)
            {
                if (result.CheckboxChecked)
                {
                    application.Settings.DisableConfirmationForCommandExecutionOnGroupItems = true;
                }
            }
            else
            {
                isConfirmed = false;
            }
        }

        return isConfirmed;
    }

    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmGroupItemCommandInteraction { get; } = new();

    public InteractionRequest<Notification, MessageBoxResult> NotificationDialogInteraction { get; } = new();

    public InteractionRequest<Notification, CheckboxMessageBoxDialogResult> ConfirmationPermanentDeleteInteraction { get; } = new();

    public CalendarSearchLayoutViewModel(
        ICalendarApplication application,
        IDispatcher dispatcher,
        ILogger logger,
        ITimeChangedService timeChangedService,
        Func<SearchFolder, SortDirection, SortType, CalendarSearchResultsViewModel> calendarSearchViewModelFactory,
        IInputOutputService inputOutputService,
        IAppointmentSelectionInfoFactory appointmentSelectionInfoFactory)
        : base(dispatcher, logger, timeChangedService)
    {
        // The selection is created and subscribed before the default sort is set, so selection
        // events are already handled for any view built afterwards.
        this.calendarSearchViewModelFactory = calendarSearchViewModelFactory;
        this.application = application;
        this.inputOutputService = inputOutputService;
        this.appointmentSelectionInfoFactory = appointmentSelectionInfoFactory;

        InstantiateCommands();
        Selection = new VirtualItemSelection();
        Selection.SelectionChanged += SelectionInfo_SelectionChanged;
        SortType = SortType.StartDate;
        SortDirection = SortDirection.Descending;
    }

    public Account CurrentAccount { get; private set; }

    public VirtualItemSelection Selection
    {
        get { return selection; }
        set { SetProperty(ref selection, value); }
    }

    public CalendarSearchResultsViewModel ListViewModel
    {
        get { return listViewModel; }
        set
        {
            // The old model is captured before SetProperty overwrites the field, so its handlers
            // can be removed and it can be disposed. Without this, the old model keeps raising
            // events into this layout.
            CalendarSearchResultsViewModel model = listViewModel;
            if (SetProperty(ref listViewModel, value))
            {
                if (model != null)
                {
                    model.InvalidationRequired -= CalendarListViewModel_InvalidationRequired;
                    model.CountChanged -= CalendarListViewModel_CountChanged;
                    model.Dispose();
                }

                if (listViewModel != null)
                {
                    // CreateView reads ListViewModel, so it can only run after the field holds the
                    // new model.
                    CreateView();

                    listViewModel.InvalidationRequired += CalendarListViewModel_InvalidationRequired;
                    listViewModel.CountChanged += CalendarListViewModel_CountChanged;

                    RaiseCanExecuteChanged();

                    RaisePropertyChanged(nameof(Count));
                }
                else
                {
                    // With no list model, the item-data handler is removed before Items is
                    // cleared, so the discarded collection no longer triggers selection updates.
                    if (Items is AppointmentsVirtualCollectionViewManager items)
                    {
                        items.AppointmentItemDataUpdated -= CalendarViewManager_ItemDataUpdated;
                    }

                    Items = null;

                    RaiseCanExecuteChanged();

                    RaisePropertyChanged(nameof(Count));
                }
            }
        }
    }

    /// <summary>
    /// Count is always taken from Items and is 0 when Items is null. Values assigned to it are
    /// ignored.
    /// </summary>
    public override int Count
    {
        get
        {
            return Items?.Count ?? 0;
        }

        set
        {
            // do nothing
        }
    }

    protected override void CreateView()
    {
        if (ListViewModel != null)
        {
            // The handler is removed from the previous collection before Items is replaced.
            // Otherwise updates from both the old and the new collection would trigger
            // UpdateSelection.
            if (Items is AppointmentsVirtualCollectionViewManager items)
            {
                items.AppointmentItemDataUpdated -= CalendarViewManager_ItemDataUpdated;
            }

            // Each call builds a new collection, using the layout's current sort direction and
            // type.
            var calendarItems = (AppointmentsVirtualCollectionViewManager)ListViewModel.VirtualItemSourceFactory(SortDirection, SortType);

            // The selection is restored on the new collection before it is exposed as Items.
            SetInitialSelection(calendarItems);

            Items = calendarItems;

            calendarItems.AppointmentItemDataUpdated += CalendarViewManager_ItemDataUpdated;
            ListViewModel.InitializeCommands(this, Selection);
            RaisePropertyChanged(nameof(Count));
        }
    }

    /// <summary>
    /// Reselects the previously selected appointment in the new source by its level and list id,
    /// but only when the current account item is a SearchFolder and the selection is at appointment
    /// level. If nothing was restored and the source has items, the first item that is not a group
    /// gets selected, so a non-empty list is never left without a selection.
    /// </summary>
    private void SetInitialSelection(IVirtualItemsSource items)
    {
        VirtualItem item = null;
        if (accountItem is SearchFolder)
        {
            var selectedItem = Selection.SelectedItem;
            if (selectedItem?.Level == (int)AppointmentListViewHierarchyLevel.AppointmentItem)
            {
                item = items?.SetSelected(selectedItem.Level, selectedItem.ListItemId);
            }
        }

        if (item == null && items.Count > 0)
        {
            items.SelectFirstNonGroupItem();
        }
    }

    /// <summary>
    /// A null item clears CurrentAccount and unloads the list. Otherwise the dynamic cast picks the
    /// LoadInternal overload at runtime from the argument's actual type.
    /// </summary>
    public void Load(AccountSortItem accountSortItem)
    {
        if (accountSortItem == null)
        {
            CurrentAccount = null;
            LoadInternal(null);
            return;
        }

        CurrentAccount = accountSortItem.Account;

        LoadInternal((dynamic)accountSortItem);
    }

    private void LoadInternal(SearchFolder mailFolder)
    {
        // Inside DisableCreateView, changes to SortType, SortDirection and FilterColumns happen
        // before refreshAction builds the list model. The work is skipped when the same folder is
        // loaded again, but a null folder always goes through.
        DisableCreateView(() =>
        {
            if (mailFolder == null || !mailFolder.Equals(accountItem))
            {
                accountItem = mailFolder;

                if (accountItem != null)
                {
                    // The folder's saved sort and filter settings are applied first, because the
                    // factory call below reads SortDirection and SortType.
                    SortType = accountItem.SortType;
                    SortDirection = accountItem.SortDirection;
                    FilterColumns = accountItem.FilterColumns;
                }

                if (mailFolder != null)
                {
                    // The lambda reads SortDirection and SortType each time it runs, so running
                    // refreshAction again builds a model with the sort that is current at that
                    // time.
                    refreshAction = () => CreateMailListViewModel(calendarSearchViewModelFactory.Invoke(accountItem as SearchFolder, SortDirection, SortType));
                }
                else
                {
                    refreshAction = () => CreateMailListViewModel(null);
                }

                refreshAction();
            }
        });
    }

    private void CreateMailListViewModel(CalendarSearchResultsViewModel viewModel)
    {
        ListViewModel = viewModel;

        // Command states are refreshed once straight away through the ListViewModel setter and
        // again on the dispatcher after the current work finishes.
        dispatcher.InvokeAsync(() =>
        {
            RaiseCanExecuteChanged();
        });
    }

    protected override void RaiseCanExecuteChanged()
    {
        SortByCommand.RaiseCanExecuteChanged();
        ChangeSortDirectionCommand.RaiseCanExecuteChanged();
    }

    public AppointmentSelectionViewModel AppointmentSelectionViewModel
    {
        get { return appointmentSelectionViewModel; }
        set { SetProperty(ref appointmentSelectionViewModel, value); }
    }

    public CreateEventNotification NewMeetingNotification =>
        new()
        {
            HasAttendees = true
        };

    /// <summary>
    /// Each read wraps the current Items in a new VirtualItems object.
    /// </summary>
    IVirtualItems IVirtualItemsProvider.Items
    {
        get { return new VirtualItems((IVirtualCollectionViewManager)Items); }
    }

    /// <summary>
    /// Flattens the snapshot's groups into their item data and keeps only appointment view models.
    /// Group rows carry other data types and are left out.
    /// </summary>
    private IEnumerable<AppointmentLightViewModel> GetSelectedItems() =>
        Selection?.SelectedItemsSnapshot.SelectMany(x => x.Value.Select(i => i.Data).OfType<AppointmentLightViewModel>());

    /// <summary>
    /// Rebuilds the whole selection model on every call: the selection info from the factory, plus
    /// one notification entry per selected appointment carrying its account, recurrence id and
    /// event id.
    /// </summary>
    private void UpdateSelection()
    {
        RaiseCanExecuteChanged();

        var selectedItems = GetSelectedItems().ToList();

        var selectionInfo = appointmentSelectionInfoFactory.CreateSelectionInfo(selectedItems);

        var notificatationData = selectedItems.Select(o => new EventNotificationData
        {
            Account = o.Account,
            RecurrenceId = o.RecurrenceId,
            EventId = o.Id,
        });

        AppointmentSelectionViewModel = new(notificatationData, selectionInfo);
    }

    /// <summary>
    /// Both handlers post UpdateSelection to the dispatcher, so the rebuild runs there even when
    /// the event comes from another thread.
    /// </summary>
    private void CalendarViewManager_ItemDataUpdated(object sender, VirtualItem e)
    {
        dispatcher.InvokeAsync(() => UpdateSelection());
    }

    private void SelectionInfo_SelectionChanged(object sender, EventArgs e)
    {
        dispatcher.InvokeAsync(() => UpdateSelection());
    }

    /// <summary>
    /// These explicit implementations expose the layout's current sort settings through the
    /// provider interfaces.
    /// </summary>
    SortType ISortTypeProvider.SortType => SortType;

    SortDirection ISortDirectionProvider.SortDirection => SortDirection;
}

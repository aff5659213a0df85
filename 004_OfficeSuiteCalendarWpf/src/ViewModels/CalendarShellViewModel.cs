/*
 * Coordinates the calendar window's main view model: it wires a schedule view, a folder tree, a
 * ribbon, a status bar and a search layout together through property bindings kept in one list,
 * and exposes commands that turn user actions into interaction requests or direct calls on the
 * calendar application. Folder selection flows from the folder tree into the current account, the
 * current folder and the schedule's active-folder context. The schedule's visible days flow back
 * into the folder tree's visible range and current date. Search text from the search bar switches
 * CurrentViewModel to the search layout and loads a search folder, and clearing the search returns
 * to the schedule. The flags isManipulatingCurrentDate and disableMailItemLoad suppress binding
 * callbacks while this class itself changes the properties those bindings watch.
 */
#region Using Directives

using MiraLor.Utils.Analytics;

using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Calendar.Wpf.DragDrop;
using OfficeSuite.Calendar.Wpf.Properties;
using OfficeSuite.Calendar.Wpf.ScheduleView.Data;
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Wpf.Analytics;
using OfficeSuite.Organizer.Wpf.Configuration;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.ViewDefinitions;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using OfficeSuite.Organizer.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;

using Prism.Commands;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;


using Fluent;

using QuareFen.Localization;


using Prism.Mvvm;


using QuareFen;
using QuareFen.Configuration;
using QuareFen.Core.Contracts.Interfaces;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using QuareFen.Wpf.InteractionRequest;

using OfficeSuite.Calendar.Wpf.Properties;
using OfficeSuite.Organizer.Wpf.Configuration;
using OfficeSuite.Organizer.Wpf.Core;

using System.Windows.Threading;


using OfficeSuite.DragAndDrop.Wpf.Utils;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;

#endregion
namespace OfficeSuite.Calendar.Wpf.ViewModels
{
    /// <summary>
    /// Builds on ShellViewModelBase, which supplies StatusBarViewModel, application, logger,
    /// ShowComposeEmailWindowInteraction and the OnPrint hook that this class uses or overrides.
    /// </summary>
    public class CalendarShellViewModel : ShellViewModelBase
    {
        private ScheduleViewModel2 calendarScheduleViewModel2;
        private CalendarFoldersViewModel calendarFoldersViewModel;
        private readonly ICalendarApplication calendarApplication;
        private readonly IOnlineMeetingService onlineMeetingService;
        private readonly IAnalyticsTracker analyticsTracker;
        private bool clearingSearch = false;
        /// <summary>
        /// While true, the When filter on the SelectedItem binding stops
        /// OnSelectedMailAccountItemChanged from running; LoadSearch sets it around its own change
        /// of SelectedItem.
        /// </summary>
        private bool disableMailItemLoad = false;
        /// <summary>
        /// Collects every binding created in the constructor so they stay referenced by this view
        /// model.
        /// </summary>
        private readonly List<IBinding> bindings = new List<IBinding>();
        /// <summary>
        /// Set only while OnVisibleDaysChanged writes CurrentDate, so OnCurrentDateChanged can tell
        /// its own echo from a user's date pick.
        /// </summary>
        private bool isManipulatingCurrentDate = false;
        /// <summary>
        /// Set from the folder tree's LastSelectedFolder binding and reset to null by
        /// AccountRemoved.
        /// </summary>
        private Account currentAccount;
        private IFolder currentFolder;

        /// <summary>
        /// Wires the child view models together, so the order of steps matters. For example,
        /// ZoomLevel is set only after its binding exists, so the starting value of 100 can reach
        /// ScaleFactor as 1.
        /// </summary>
        public CalendarShellViewModel(
            IDispatcher dispatcher,
            ICalendarApplication application,
            OfficeSuite.Framework.ILogger logger,
            CalendarSearchBarViewModel searchBarViewModel,
            CalendarStatusBarViewModel statusBarViewModel,
            ScheduleViewModel2 calendarScheduleViewModel,
            CalendarFoldersViewModel calendarFoldersViewModel,
            CalendarRibbonBarViewModel calendarRibbonBarViewModel,
            CalendarSearchLayoutViewModel searchLayoutViewModel,
            IScheduleViewCalendarActiveFolderContext scheduleViewAccountContext,
            ActivitiesViewModel activitiesViewModel,
            ShowProgressInteractionRequest showProgressInteractionRequest,
            IOnlineMeetingService onlineMeetingService,
            IAnalyticsTracker analyticsTracker)
            : base(dispatcher, application, logger, statusBarViewModel, calendarRibbonBarViewModel, activitiesViewModel, showProgressInteractionRequest)
        {
            this.calendarApplication = application;
            this.analyticsTracker = analyticsTracker;

            CalendarScheduleViewModel2 = calendarScheduleViewModel;
            CalendarFoldersViewModel = calendarFoldersViewModel;
            SearchLayoutViewModel = searchLayoutViewModel;
            SearchBarViewModel = searchBarViewModel;
            // Seeds the ribbon with the schedule's current view type before the pair of bindings
            // below keeps the two in step in both directions.
            calendarRibbonBarViewModel.ScheduleViewType = CalendarScheduleViewModel2.ViewType;

            this.bindings.Add(CalendarScheduleViewModel2.BindProperty(c => c.ViewType)
                .ToProperty(calendarRibbonBarViewModel, c => c.ScheduleViewType));

            // The When filter drops null. The CurrentViewModel binding below writes null to the
            // ribbon while the search layout is shown, and this filter keeps that null from
            // reaching the schedule's ViewType.
            this.bindings.Add(calendarRibbonBarViewModel.BindProperty(c => c.ScheduleViewType)
                .When(x => x != null).ToProperty(CalendarScheduleViewModel2, c => c.ViewType));

            // Showing the search layout blanks the ribbon's view-type selection; any other
            // CurrentViewModel, including null, restores it from the schedule.
            this.bindings.Add(this.BindProperty(c => c.CurrentViewModel)
                .ToCommand(b => calendarRibbonBarViewModel.ScheduleViewType = b == SearchLayoutViewModel ? null : CalendarScheduleViewModel2.ViewType));

            // Visible days push into the folder tree, and the tree's current date pushes back into
            // the schedule; isManipulatingCurrentDate breaks this loop.
            this.bindings.Add(CalendarScheduleViewModel2.BindProperty(c => c.VisibleDays)
                .ToCommand(OnVisibleDaysChanged));
            this.bindings.Add(this.CalendarFoldersViewModel.BindProperty(c => c.CurrentDate)
                .ToCommand(OnCurrentDateChanged));

            // Status bar zoom is a percentage and the schedule wants a factor, so a zoom level of
            // 100 becomes a ScaleFactor of 1.
            this.bindings.Add(StatusBarViewModel.ZoomViewModel.BindProperty(s => s.ZoomLevel)
                .ToProperty(CalendarScheduleViewModel2, c => c.ScaleFactor)
                .Convert(z => z / 100));

            StatusBarViewModel.ZoomViewModel.ZoomLevel = 100;

            this.bindings.Add(CalendarScheduleViewModel2.BindProperty(c => c.ViewDefinition)
                .ToCommand(OnActiveDefinitionChanged));

            this.bindings.Add(this.CalendarFoldersViewModel.BindProperty(m => m.LastSelectedFolder)
                .ToCommand(s =>
                {
                    // Only a folder whose account the application resolves as a calendar account
                    // updates the current account and folder; otherwise the previous values stay.
                    if (application?.GetAccount<ICalendarAccount>(s?.Account?.Account) != null)
                    {
                        this.CurrentAccount = s?.Account?.Account;
                        this.CurrentFolder = s?.Account.Folders.GetFolder(s?.Id ?? 0);

                        scheduleViewAccountContext.ActiveAccount = this.CurrentAccount;

                        // A root folder changes the active account but leaves the active folder id
                        // as it was.
                        if (this.CurrentFolder?.IsRoot == false)
                        {
                            scheduleViewAccountContext.SetActiveFolderId(this.CurrentFolder.Id);
                        }
                    }
                }));

            // Selection changes made while disableMailItemLoad is true are filtered out by When,
            // so they do not reset the search bar.
            this.bindings.Add(this.CalendarFoldersViewModel.BindPropertyAsync(m => m.SelectedItem)
                    .When(selectedFolder => !disableMailItemLoad)
                    .ToCommand(OnSelectedMailAccountItemChanged));

            // The status bar shows the schedule's count only while no search layout is current,
            // and the search count only while one is; the CurrentViewModel setter refreshes the
            // count on each switch.
            IBinding scheduleViewCalendarItemsCountBinding = calendarScheduleViewModel2.BindProperty(c => c.ItemsCount)
                .ToCommand(count =>
                {
                    if (this.CurrentViewModel == null)
                    {
                        StatusBarViewModel.ItemsCount = count;
                    }
                });

            IBinding searchResultEmailsCount = SearchLayoutViewModel.BindProperty(x => x.Count)
                .ToCommand(count =>
                {
                    if (this.CurrentViewModel != null)
                    {
                        StatusBarViewModel.ItemsCount = count;
                    }
                });
            
            this.bindings.Add(scheduleViewCalendarItemsCountBinding);
            this.bindings.Add(searchResultEmailsCount);

            // Search execution and clearing both run through the search bar's events rather than
            // bindings.
            SearchBarViewModel.SearchExecuted += SearchBarViewModel_SearchExecuted;

            SearchBarViewModel.SearchCleared += SearchBarViewModel_SearchCleared;

            // Takes an optional notification; a caller passing none gets the schedule's selected
            // period and active folder.
            NewEventCommand = new DelegateCommand<CreateEventNotification>(ExecuteNewEvent)
            {
                IsActive = true,
            };

            // Meeting variants build a notification with attendees; the online variant also sets
            // IsOnlineMeeting, which ExecuteNewEvent copies.
            NewMeetingCommand = new DelegateCommand(() => ExecuteNewEvent(new CreateEventNotification() { HasAttendees = true }))
            {
                IsActive = true,
            };

            NewOnlineMeetingCommand = new DelegateCommand(
                () => ExecuteNewEvent(
                    new CreateEventNotification()
                    {
                        HasAttendees = true,
                        IsOnlineMeeting = true
                    })) { IsActive = true };

            EditEventsCommand = new DelegateCommand<EditEventNotification>(ExecuteEditEvents)
            {
                IsActive = true,
            };

            ReplyToEventCommand = new DelegateCommand<ReplyToEventNotification>(ExecuteReplyToEventCommand)
            {
                IsActive = true,
            };

            DeleteEventsCommand = new DelegateCommand<DeleteEventNotification>(ExecuteDeleteEvents)
            {
                IsActive = true,
            };

            // Forwarding awaits a result before it opens a compose window, so the command starts
            // the async method and hands its task to Forget with the logger instead of awaiting
            // it.
            ForwardEventsCommand = new DelegateCommand<ForwardEventNotification>(notification => ExecuteForwardEvents(notification).Forget(logger))
            {
                IsActive = true,
            };

            ProposeNewTimeForEventsCommand = new DelegateCommand<ProposeNewTimeNotification>(ExecuteProposeNewTimeForEvents)
            {
                IsActive = true,
            };

            // The generic new-item entry point creates an event; with no parameter,
            // ExecuteNewEvent falls back to the schedule selection.
            this.NewItemCommand = NewEventCommand;

            this.SetTodayViewCommand = new DelegateCommand(SetTodayViewCommandExecuted);
            this.SetNextSevenDaysViewCommand = new DelegateCommand(SetNextSevenDaysViewCommandExecuted);
            this.SetDayViewCommand = new DelegateCommand(SetDayViewCommandExecuted);
            this.SetWorkWeekViewCommand = new DelegateCommand(SetWorkWeekViewCommandExecuted);
            this.SetWeekViewCommand = new DelegateCommand(SetWeekViewCommandExecuted);
            this.SetMonthViewCommand = new DelegateCommand(SetMonthViewCommandExecuted);

            this.MeetNowCommand = new DelegateCommand(MeetNowCommandExecuted) { IsActive = true };
            this.onlineMeetingService = onlineMeetingService;

            // WeakEventManager subscribes without the application holding a strong reference to
            // this view model, so the subscription alone does not keep it alive.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(this.calendarApplication, nameof(IApplication.AccountRemoved), AccountRemoved);

            // Applies the zoom-enabled rule to the definition present at construction, so
            // ZoomEnabled matches the starting view without waiting for a change.
            this.OnActiveDefinitionChanged(CalendarScheduleViewModel2.ViewDefinition);
        }

        /// <summary>
        /// A date picked in the folder tree moves the schedule. Writes coming from
        /// OnVisibleDaysChanged are ignored so the schedule is not sent back to a date it just
        /// produced.
        /// </summary>
        private void OnCurrentDateChanged(DateTime date)
        {
            if (!this.isManipulatingCurrentDate)
            {
                this.CalendarScheduleViewModel2.GoToDateCommand.Execute(date);
            }
        }

        /// <summary>
        /// Mirrors the schedule into the folder tree. The visible range becomes a span of whole
        /// days, and the current date becomes the first day of the schedule's selected period, or
        /// the first visible day when there is no selection.
        /// </summary>
        private void OnVisibleDaysChanged(IReadOnlyList<DateOnly> visibleDays)
        {
            var dateSpan = DateOnlyListToDateSpan(visibleDays);

            var selectionStart = this.CalendarScheduleViewModel2.SelectedPeriodFirstDay.ToDateTime(TimeOnly.MinValue);
            // A SelectedPeriodFirstDay equal to the default DateOnly converts at midnight to the
            // default DateTime, which is the case caught here.
            if (selectionStart == default)
            {
                selectionStart = dateSpan.Start;
            }

            this.CalendarFoldersViewModel.VisibleRange = dateSpan;

            // Raises the guard only around the CurrentDate write, so a change notification fired
            // during that write is not turned back into GoToDateCommand.
            this.isManipulatingCurrentDate = true;
            this.CalendarFoldersViewModel.CurrentDate = selectionStart;
            this.isManipulatingCurrentDate = false;
        }

        /// <summary>
        /// The end is exclusive: seven days running from day D to day D+6 give a start at midnight
        /// of D and an end at midnight of D+7.
        /// </summary>
        private DateTimeSpan DateOnlyListToDateSpan(IReadOnlyList<DateOnly> days)
        {
            if (days.Count > 0)
            {
                var start = days[0].ToDateTime(TimeOnly.MinValue);
                var end = days[^1].ToDateTime(TimeOnly.MinValue).AddDays(1);
                return new DateTimeSpan(start, end);
            }
            else
            {
                // An empty list yields the default span, which then becomes the folder tree's
                // VisibleRange unchanged.
                return default;
            }
        }

        private void OnActiveDefinitionChanged(IViewDefinition viewDefinitionIndex)
        {
            // Zoom is allowed for every view definition except the month view.
            StatusBarViewModel.ZoomViewModel.ZoomEnabled = viewDefinitionIndex is not MonthViewDefinition;
        }

        public SearchBarViewModel SearchBarViewModel { get; set; }

        /// <summary>
        /// Each view-switch handler below clears the search bar first and then runs the matching
        /// schedule command with a null parameter.
        /// </summary>
        private void SetMonthViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.ShowMonthViewCommand.Execute(null);
        }

        private void SetWeekViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.ShowWeekViewCommand.Execute(null);
        }

        private void SetWorkWeekViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.ShowWorkWeekViewCommand.Execute(null);
        }

        private void SetDayViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.ShowOneDayViewCommand.Execute(null);
        }

        private void SetNextSevenDaysViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.GoToNext7DaysCommand.Execute(null);
        }

        private void SetTodayViewCommandExecuted()
        {
            this.SearchBarViewModel.Clear();

            CalendarScheduleViewModel2.GoToTodayCommand.Execute(null);
        }

        public DelegateCommand SetTodayViewCommand { get; set; }

        public DelegateCommand SetNextSevenDaysViewCommand { get; set; }

        public DelegateCommand SetDayViewCommand { get; set; }
        public DelegateCommand SetWorkWeekViewCommand { get; set; }

        public DelegateCommand SetWeekViewCommand { get; set; }

        public DelegateCommand SetMonthViewCommand { get; set; }

        public InteractionRequest<CreateEventNotification> CreateEventInteraction { get; } = new InteractionRequest<CreateEventNotification>();

        public InteractionRequest<EditEventNotification> EditEventInteraction { get; } = new InteractionRequest<EditEventNotification>();

        public InteractionRequest<ProposeNewTimeNotification> ProposeNewTimeInteraction { get; } = new InteractionRequest<ProposeNewTimeNotification>();

        public InteractionRequest<DeleteEventNotification> DeleteEventInteraction { get; } = new InteractionRequest<DeleteEventNotification>();

        public InteractionRequest<ForwardEventNotification, ShowComposeEmailWindowNotification> ForwardEventInteraction { get; } = new();

        public InteractionRequest<ReplyToEventNotification> ReplyToEventInteraction { get; } = new InteractionRequest<ReplyToEventNotification>();

        public DelegateCommand MeetNowCommand { get; set; }

        /// <summary>
        /// Ends a search. A search over all accounts leaves SelectedItem null, so the last selected
        /// folder is restored before the search selection is dropped and the schedule is made
        /// current again.
        /// </summary>
        private void SearchBarViewModel_SearchCleared(object sender, EventArgs e)
        {
            if (this.CalendarFoldersViewModel.SelectedItem == null)
            {
                this.CalendarFoldersViewModel.SelectedItem = this.CalendarFoldersViewModel.LastSelectedFolder;
            }

            this.SearchLayoutViewModel.Selection.Clear();
            this.CurrentViewModel = null;
        }

        /// <summary>
        /// Only the removed account that is also the current one clears CurrentAccount and
        /// CurrentFolder; removing any other account changes nothing here.
        /// </summary>
        private void AccountRemoved(object sender, AccountEventArgs e)
        {
            if (CurrentAccount == e.Account)
            {
                CurrentAccount = null;
                CurrentFolder = null;
            }
        }

        /// <summary>
        /// A real folder makes the search default to the current folder, while a root node or no
        /// selection makes it default to the whole account. The search bar is then cleared, so a
        /// selection change discards any running search.
        /// </summary>
        private void OnSelectedMailAccountItemChanged(CalendarAccountItemViewModel selectedMailAccountItem)
        {
            if (selectedMailAccountItem != null && !(selectedMailAccountItem is CalendarAccountRootViewModel))
            {
                this.SearchBarViewModel.DefaultSearchType = SearchType.CurrentFolder;
            }
            else
            {
                this.SearchBarViewModel.DefaultSearchType = SearchType.CurrentAccount;
            }

            try
            {
                this.clearingSearch = true;

                this.SearchBarViewModel.Clear();
            }
            finally
            {
                this.clearingSearch = false;
            }
        }

        /// <summary>
        /// Non-blank text opens the search layout and loads results. Whitespace-only text clears
        /// the search bar, and null text does nothing.
        /// </summary>
        private void SearchBarViewModel_SearchExecuted(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.SearchBarViewModel.SearchText))
            {
                this.CurrentViewModel = this.SearchLayoutViewModel;

                LoadSearch(this.SearchBarViewModel.SearchText, this.SearchBarViewModel.SearchType);
            }
            else if (this.SearchBarViewModel.SearchText != null)
            {
                this.SearchBarViewModel.Clear();
            }
        }

        /// <summary>
        /// Builds a SearchFolder from the selected folder, or from the last selected one when
        /// nothing is selected, and loads it into the search layout.
        /// </summary>
        private void LoadSearch(string searchText, SearchType searchType)
        {
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                try
                {
                    // Raised before SelectedItem changes below and reset in finally, so the flag
                    // cannot stay set if loading throws.
                    this.disableMailItemLoad = true;

                    var selectedFolder = this.CalendarFoldersViewModel.SelectedItem ?? this.CalendarFoldersViewModel.LastSelectedFolder;

                    // Without any folder, only an all-accounts search can proceed; other search
                    // types silently do nothing.
                    if (selectedFolder != null || searchType == SearchType.AllAccounts)
                    {
                        // An all-accounts search deselects the folder tree, which is why
                        // SearchBarViewModel_SearchCleared later restores LastSelectedFolder.
                        this.CalendarFoldersViewModel.SelectedItem = searchType != SearchType.AllAccounts ? selectedFolder : null;

                        // With no folder, the account falls back to the application's
                        // DefaultAccount and the folder id to 0.
                        Account account = selectedFolder?.Account?.Account ?? this.calendarApplication.DefaultAccount;
                        ulong folderId = selectedFolder?.Id ?? 0;

                        // The search type comes from the search bar itself rather than from the
                        // searchType parameter; the current sort settings of the search layout
                        // carry into the new folder.
                        var searchFolder = new SearchFolder(account, searchText, this.SearchBarViewModel.SearchType, folderId)
                        {
                            SortType = this.SearchLayoutViewModel.SortType,
                            SortDirection = this.SearchLayoutViewModel.SortDirection,
                        };

                        this.SearchLayoutViewModel.Load(searchFolder);
                    }
                }
                finally
                {
                    this.disableMailItemLoad = false;
                }
            }
        }

        public DelegateCommand<CreateEventNotification> NewEventCommand { get; }

        public DelegateCommand NewMeetingCommand { get; }

        public DelegateCommand NewOnlineMeetingCommand { get; }

        /// <summary>
        /// Edit events command
        /// </summary>
        public DelegateCommand<EditEventNotification> EditEventsCommand { get; }

        /// <summary>
        /// Reply to events command
        /// </summary>
        public DelegateCommand<ReplyToEventNotification> ReplyToEventCommand { get; }

        /// <summary>
        /// Delete events command
        /// </summary>
        public DelegateCommand<DeleteEventNotification> DeleteEventsCommand { get; }

        /// <summary>
        /// Propose new times for events
        /// </summary>
        public DelegateCommand<ProposeNewTimeNotification> ProposeNewTimeForEventsCommand { get; }

        /// <summary>
        /// Forward events command
        /// </summary>
        public DelegateCommand<ForwardEventNotification> ForwardEventsCommand { get; }

        public Account CurrentAccount
        {
            get => this.currentAccount;
            set => this.SetProperty(ref this.currentAccount, value);
        }

        public IFolder CurrentFolder
        {
            get => this.currentFolder;
            set => this.SetProperty(ref this.currentFolder, value);
        }

        public ScheduleViewModel2 CalendarScheduleViewModel2
        {
            get => calendarScheduleViewModel2;
            set => SetProperty(ref calendarScheduleViewModel2, value);
        }

        public BindableBase currentViewModel;

        /// <summary>
        /// Null means the schedule is shown; any other value is the view shown in its place, in
        /// practice the search layout.
        /// </summary>
        public BindableBase CurrentViewModel
        {
            get => this.currentViewModel;
            set
            {
                // Updates the status bar count only when the value really changed, picking the
                // schedule's count or the search result count to match what is shown.
                if (SetProperty(ref this.currentViewModel, value))
                {
                    if (value == null)
                    {
                        StatusBarViewModel.ItemsCount = CalendarScheduleViewModel2.ItemsCount;
                    }
                    else
                    {
                        StatusBarViewModel.ItemsCount = SearchLayoutViewModel.Count;
                    }
                }
            }
        }

        public CalendarFoldersViewModel CalendarFoldersViewModel
        {
            get => calendarFoldersViewModel;
            set => SetProperty(ref calendarFoldersViewModel, value);
        }

        public CalendarSearchLayoutViewModel SearchLayoutViewModel { get; }

        public ICommand NewItemCommand { get; }
        public ICommand NewFolderCommand { get; }

        /// <summary>
        /// Rebuilds the notification with dates taken from the caller or from the schedule's
        /// selected period. When no start is known (DateTime.MinValue), it uses today at midnight
        /// through tomorrow at midnight.
        /// </summary>
        private void ExecuteNewEvent(CreateEventNotification notification)
        {
            var start = notification?.StartDate ?? calendarScheduleViewModel2.SelectedPeriod.Start;
            var end = notification?.EndDate ?? calendarScheduleViewModel2.SelectedPeriod.End;

            if (start == DateTime.MinValue)
            {
                start = DateTime.Now.Date;
                end = DateTime.Now.Date.AddDays(1);
            }

            // IsAllDay always comes from the schedule selection, never from the incoming
            // notification; missing flags default to false.
            notification = new CreateEventNotification
            {
                StartDate = start,
                EndDate = end,
                HasAttendees = notification?.HasAttendees ?? false,
                Account = notification?.Account,
                FolderId = notification?.FolderId,
                Attendees = notification?.Attendees,
                IsOnlineMeeting = notification?.IsOnlineMeeting ?? false,
                IsAllDay = this.CalendarScheduleViewModel2.GetIsAllDayBasedOnSelection()
            };

            // Without an explicit account, the event goes to the schedule's active account and
            // active folder id together.
            if (notification.Account == null)
            {
                notification.Account = this.calendarScheduleViewModel2.AccountContext.ActiveAccount;
                notification.FolderId = this.calendarScheduleViewModel2.AccountContext.ActiveFolderId;
            }

            // The create dialog is raised without awaiting; Forget receives the task and the
            // logger.
            this.CreateEventInteraction.RaiseAsync(notification).Forget(logger);
        }

        /// <summary>
        /// The events of the schedule's selected occurrences, with what the selection is.
        /// </summary>
        private OfficeSuite.Organizer.Wpf.ViewModels.AppointmentSelectionViewModel ScheduleSelection => new(
            this.calendarScheduleViewModel2.SelectedItems.Select(o => new EventNotificationData { Account = o.Id.Account, EventId = o.Id.Id, RecurrenceId = o.Id.RecurrenceId }),
            this.calendarScheduleViewModel2.AppointmentSelectionViewModel);

        /// <summary>
        /// A null notification is replaced by one covering the schedule selection; a notification
        /// with no events keeps its other settings and only borrows the selected events.
        /// </summary>
        private void ExecuteEditEvents(EditEventNotification notification)
        {
            if (notification == null)
            {
                notification = ScheduleSelection.EditSelectedEventsNotification;
            }
            else if (!(notification.Events?.Any() ?? false))
            {
                notification.Events = ScheduleSelection.EditSelectedEventsNotification.Events;
            }

            this.EditEventInteraction.RaiseAsync(notification).Forget(logger);
        }

        /// <summary>
        /// Acts only on the first event of a non-null notification, and only when that event has an
        /// account.
        /// </summary>
        private void ExecuteReplyToEventCommand(ReplyToEventNotification notification)
        {
            if (notification != null)
            {
                var data = notification.Events?.Any() ?? false
                    ? notification.Events.FirstOrDefault()
                    : null;

                if (data != null && data.Account != null)
                {
                    // EditResponse is handed to the reply dialog and returns early; the other
                    // preferences answer the invitation directly.
                    if (notification.ResponseType == InviteeResponsePreference.EditResponse)
                    {
                        this.ReplyToEventInteraction.RaiseAsync(notification).Forget(logger);
                        
                        return;
                    }
                    
                    // sendEmail is true only for SendResponse. Response values other than the
                    // three handled ones fall through and do nothing.
                    switch (notification.Response)
                    {
                        case AppointmentInviteeStateType.Accepted:
                            this.calendarApplication.AcceptInvitationByEventId(
                                data.Account,
                                data.EventId,
                                data.RecurrenceId,
                                sendEmail: notification.ResponseType == InviteeResponsePreference.SendResponse);
                            break;
                        case AppointmentInviteeStateType.Tentative:
                            this.calendarApplication.TentativeAcceptInvitationByEventId(
                                data.Account,
                                data.EventId,
                                data.RecurrenceId,
                                sendEmail: notification.ResponseType == InviteeResponsePreference.SendResponse);
                            break;
                        case AppointmentInviteeStateType.Declined:
                            this.calendarApplication.DeclineInvitationByEventId(
                                data.Account,
                                data.EventId,
                                data.RecurrenceId,
                                sendEmail: notification.ResponseType == InviteeResponsePreference.SendResponse);
                            break;
                    }
                }
            }
        }

        private void ExecuteDeleteEvents(DeleteEventNotification notification)
        {
            // A null notification, as from the ribbon or the Delete key, deletes the schedule's selection.
            notification ??= ScheduleSelection.DeleteSelectedEventsNotification;
            this.DeleteEventInteraction.RaiseAsync(notification).Forget(logger);
        }

        /// <summary>
        /// Requires a current account that resolves to a calendar account with a non-empty email
        /// address; if any step fails, nothing happens and no analytic is sent.
        /// </summary>
        private void MeetNowCommandExecuted()
        {
            if (CurrentAccount != null)
            {
                var current = this.application.GetAccount<ICalendarAccount>(this.CurrentAccount);
                if (current != null)
                {
                    string email = current.EmailAddress;
                    if (!string.IsNullOrEmpty(email))
                    {
                        // Starts the meeting without awaiting it, so the analytic below is tracked
                        // whether or not creation later succeeds.
                        this.onlineMeetingService.CreateMeetNowAsync(email)
                            .Forget(this.logger);

                        var analytic = new Analytic("online_meeting", new (string, object)[]
                        {
                            ("action", "meet_now_with_teams")
                        });
                        this.analyticsTracker.TrackEvent(analytic.EventName, analytic.EventParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Awaits the forward dialog; a null result means no follow-up mail, and any other result
        /// opens the compose window with it.
        /// </summary>
        private async Task ExecuteForwardEvents(ForwardEventNotification notification)
        {
            var result = await this.ForwardEventInteraction.RaiseAsync(notification);

            if (result != null)
            {
                await this.ShowComposeEmailWindowInteraction.ShowComposeWindowFollowUpMail(result);
            }
        }

        /// <summary>
        /// Passes the notification through as given; unlike edit and delete, a null parameter is
        /// not filled from the schedule selection.
        /// </summary>
        private void ExecuteProposeNewTimeForEvents(ProposeNewTimeNotification notification)
        {
            this.ProposeNewTimeInteraction.RaiseAsync(notification).Forget(logger);
        }

        /// <summary>
        /// Printing is delegated to the schedule's own print request and is not awaited.
        /// </summary>
        protected override void OnPrint()
        {
            CalendarScheduleViewModel2.PrintInteractionRequest.RaiseAsync().Forget(logger);
        }

        /// <summary>
        /// Selects the folder for the given account and id; an unknown folder leaves the selection
        /// unchanged.
        /// </summary>
        public override void OpenFolder(Account account, ulong folderId)
        {
            var folder = this.CalendarFoldersViewModel.GetFolder(account, folderId);

            if (folder != null)
            {
                // Setting SelectedItem goes through the SelectedItem binding, so opening a folder
                // also resets the search bar unless a search is loading.
                CalendarFoldersViewModel.SelectedItem = folder;
            }
        }
    }
}

/*
 * Connects the calendar main layout to the shell view model taken from DataContext: schedule
 * gestures, keyboard input and window commands all end up as shell commands or requests. The
 * constructor registers routed handlers for the schedule's occurrence events and builds a table of
 * view-switch shortcuts from application resources. Each Loaded clears and rebinds the window's
 * commands to the shell's commands; only the first Loaded attaches event triggers whose actions
 * open windows and dialogs for the shell's interaction requests. PreviewKeyDown runs the shortcuts
 * before child controls see the key, KeyDown handles Delete, and a closed advanced search popup
 * sends focus back to the search results or the schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using QuareFen.Framework.Wpf;
using OfficeSuite.Calendar.Wpf.Actions;
using OfficeSuite.Calendar.Wpf.ScheduleView.Views;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using Prism.Commands;
using ScheduleViewControl = OfficeSuite.Organizer.Controls.ScheduleView.ScheduleView;

namespace OfficeSuite.Calendar.Wpf.Views.MainLayout.Sections
{
    public partial class CalendarMainLayoutEventsSectionView
    {
        /// <summary>
        /// Built once in the constructor; at lookup a shortcut matches only when both its Key and
        /// its Modifiers equal those of the pressed key.
        /// </summary>
        private readonly IReadOnlyDictionary<Shortcut, Action> shortcuts;

        public CalendarMainLayoutEventsSectionView()
        {
            InitializeComponent();
            Loaded += CalendarMainLayoutEventsSectionView_Loaded;

            // The schedule's gestures become the shell's requests: a double-clicked event opens in its editor; an event
            // typed into the schedule is refused with a notice in a read-only calendar, else drawn, and opens the
            // new-event window on its times; an event moved or resized is saved; Delete is handled below.
            AddHandler(ScheduleViewControl.InlineOccurrenceCreatingEvent, new RoutedEventHandler(ScheduleView_InlineOccurrenceCreating));
            AddHandler(ScheduleViewControl.OccurrenceEditingEvent, new RoutedEventHandler(ScheduleView_OccurrenceEditing));
            AddHandler(ScheduleViewControl.OccurrenceEditedEvent, new RoutedEventHandler(ScheduleView_OccurrenceEdited));
            AddHandler(ScheduleViewControl.OccurrenceCreatedEvent, new RoutedEventHandler(ScheduleView_OccurrenceCreated));

            // Each view mode has two gestures taken from application resources, both mapped to the
            // same action.
            shortcuts = new Dictionary<Shortcut, Action>
            {
                [(Shortcut)Application.Current.Resources["ScheduleViewSetDayViewShortcut1"]] = SelectDayView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetDayViewShortcut2"]] = SelectDayView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetWorkWeekViewShortcut1"]] = SelectWorkWeekView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetWorkWeekViewShortcut2"]] = SelectWorkWeekView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetWeekViewShortcut1"]] = SelectWeekView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetWeekViewShortcut2"]] = SelectWeekView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetMonthViewShortcut1"]] = SelectMonthView,
                [(Shortcut)Application.Current.Resources["ScheduleViewSetMonthViewShortcut2"]] = SelectMonthView,
            };
        }

        /// <summary>
        /// Shortcut targets: each runs the shell command for its view mode.
        /// </summary>
        private void SelectDayView()
        {
            ViewModel.SetDayViewCommand.Execute();
        }

        private void SelectWorkWeekView()
        {
            ViewModel.SetWorkWeekViewCommand.Execute();
        }

        private void SelectWeekView()
        {
            ViewModel.SetWeekViewCommand.Execute();
        }

        private void SelectMonthView()
        {
            ViewModel.SetMonthViewCommand.Execute();
        }

        /// <summary>
        /// Null when DataContext is not a CalendarShellViewModel; the handlers that use ?. then do
        /// nothing.
        /// </summary>
        private CalendarShellViewModel? ViewModel => DataContext as CalendarShellViewModel;

        private void CalendarMainLayoutEventsSectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The command set of the window hosting this view.
            IMainWindowCommands commands = WindowCommandsProvider.GetCommands(this);

            // Cleared first because Loaded can fire again when the view re-enters the visual tree,
            // and rebinding without clearing would stack duplicate bindings.
            CompositeCommandBindings.Clear(this);
            // Each binding joins a window command to the shell command of the same purpose,
            // passing both a getter and the current instance; the casts require these shell
            // commands to be DelegateCommand, while PrintCommand is passed as it is.
            CompositeCommandBindings.Bind(this, commands.SetDayView, () => ViewModel.SetDayViewCommand, (DelegateCommand) ViewModel.SetDayViewCommand);
            CompositeCommandBindings.Bind(this, commands.SetWorkWeekView, () => ViewModel.SetWorkWeekViewCommand, (DelegateCommand) ViewModel.SetWorkWeekViewCommand);
            CompositeCommandBindings.Bind(this, commands.SetWeekView, () => ViewModel.SetWeekViewCommand, (DelegateCommand) ViewModel.SetWeekViewCommand);
            CompositeCommandBindings.Bind(this, commands.SetMonthView, () => ViewModel.SetMonthViewCommand, (DelegateCommand) ViewModel.SetMonthViewCommand);
            CompositeCommandBindings.Bind(this, commands.SetTodayView, () => ViewModel.SetTodayViewCommand, (DelegateCommand) ViewModel.SetTodayViewCommand);
            CompositeCommandBindings.Bind(this, commands.SetNextSevenDaysView, () => ViewModel.SetNextSevenDaysViewCommand, (DelegateCommand) ViewModel.SetNextSevenDaysViewCommand);
            CompositeCommandBindings.Bind(this, commands.MeetNowCommand, () => ViewModel.MeetNowCommand, (DelegateCommand) ViewModel.MeetNowCommand);
            CompositeCommandBindings.Bind(this, commands.Print, () => ViewModel.PrintCommand, ViewModel.PrintCommand);

            // The shell's event requests open their windows over this view's window, and a forwarded event its
            // compose window, wired once.
            if (eventTriggers == null)
            {
                // Services are resolved once here and handed to each action through its
                // properties.
                var services = CommonServiceLocator.ServiceLocator.Current;
                // Filling this field makes every later Loaded skip this block, so each request
                // gets exactly one trigger.
                eventTriggers = new List<Microsoft.Xaml.Behaviors.EventTrigger>
                {
                    CreateTrigger(ViewModel.CreateEventInteraction, new CreateEventAction { Logger = services.GetInstance<OfficeSuite.Framework.ILogger>(), AppointmentWindowFactoryService = services.GetInstance<IAppointmentWindowFactoryService>() }),
                    CreateTrigger(ViewModel.EditEventInteraction, new EditCalendarEventAction { CalendarEventEditor = services.GetInstance<ICalendarEventEditor>() }),
                    CreateTrigger(ViewModel.DeleteEventInteraction, new DeleteCalendarEventAction { CalendarEventRemover = services.GetInstance<ICalendarEventRemover>() }),
                    CreateTrigger(ViewModel.ProposeNewTimeInteraction, new ProposeNewTimeAction { CalendarEventNewTimeProposer = services.GetInstance<ICalendarEventNewTimeProposer>() }),
                    CreateTrigger(ViewModel.ForwardEventInteraction, new ForwardCalendarEventAction { CalendarEventForwarder = services.GetInstance<ICalendarEventForwarder>() }),
                    CreateTrigger(ViewModel.CalendarScheduleViewModel2.NotificationDialogInteraction, new ShowSimpleMessageBoxDialogAction()),
                    CreateTrigger(ViewModel.ShowComposeEmailWindowInteraction.FollowUpMailRequest, new OpenComposeEmailWindowAction
                    {
                        ComposeWindowService = services.GetInstance<IComposeWindowService>(),
                        AdditionalHeadersProvider = services.GetInstance<IMailMessageAdditionalHeadersProvider>()
                    }),
                };
            }
        }

        /// <summary>
        /// Null until the first Loaded builds the triggers.
        /// </summary>
        private List<Microsoft.Xaml.Behaviors.EventTrigger>? eventTriggers;

        /// <summary>
        /// Wraps an action in an EventTrigger that listens for the Raised event of the given
        /// request object, after attaching the action to this view.
        /// </summary>
        private Microsoft.Xaml.Behaviors.EventTrigger CreateTrigger(object request, Microsoft.Xaml.Behaviors.TriggerAction action)
        {
            // Attaching makes this view the action's associated object, which is how its windows
            // know their owner.
            action.Attach(this);
            var trigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = request };
            trigger.Actions.Add(action);
            return trigger;
        }

        /// <summary>
        /// When the advanced search popup closes, focus returns to the search results list if the
        /// search layout is current, otherwise to the schedule named calendarEventsView.
        /// </summary>
        private void SearchBarView_AdvansedSearchPopupClosed(object? sender, EventArgs e)
        {
            if (ViewModel.CurrentViewModel is CalendarSearchLayoutViewModel)
            {
                var resultView = searchContentControl.FindChildByType<SearchResultGridView>();
                resultView?.FocusSelectedItem(forceKeyboardFocus: true);
            }
            else
            {
                var scheduleView = this.FindChild<CalendarScheduleView>("calendarEventsView");
                scheduleView?.FocusScheduleView();
            }
        }

        /// <summary>
        /// The schedule view model's notice (a read-only calendar) is shown in a message box before the raiser reads Cancel.
        /// </summary>
        private void ScheduleView_InlineOccurrenceCreating(object sender, RoutedEventArgs e)
        {
            // Passes the CancellableEventArgs payload to the schedule view model, which decides on
            // the cancellation.
            ViewModel?.CalendarScheduleViewModel2.OnInlineOccurrenceCreating(((CancellableEventArgs)e).Data);
            // Marked handled so the routed event stops bubbling past this view.
            e.Handled = true;
        }

        private void ScheduleView_OccurrenceEditing(object sender, RoutedEventArgs e)
        {
            var occurrence = ((OccurrenceEventArgs)e).Occurrence;
            // Identifies the occurrence by account, event id and recurrence id, and the edit
            // request is made with RecurrencePreference.Choose.
            var eventData = new EventNotificationData { Account = occurrence.Id.Account, EventId = occurrence.Id.Id, RecurrenceId = occurrence.Id.RecurrenceId };
            ViewModel?.EditEventsCommand.Execute(eventData.GetEditEventNotification(RecurrencePreference.Choose));
            e.Handled = true;
        }

        private void ScheduleView_OccurrenceEdited(object sender, RoutedEventArgs e)
        {
            var args = (OccurrenceEditedEventArgs)e;
            // An edit that is not saved is vetoed, and the schedule puts the occurrence back.
            args.Data.Cancel = ViewModel?.CalendarScheduleViewModel2.QuickEdit(args.Occurrence) != true;
            e.Handled = true;
        }

        private void ScheduleView_OccurrenceCreated(object sender, RoutedEventArgs e)
        {
            var occurrence = ((OccurrenceEventArgs)e).Occurrence;
            // The new event request carries the start and end of the occurrence drawn in the
            // schedule.
            ViewModel?.NewEventCommand.Execute(new CreateEventNotification { StartDate = occurrence.TimeSpan.Start, EndDate = occurrence.TimeSpan.End });
            e.Handled = true;
        }

        /// <summary>
        /// Delete, with no modifier, removes the schedule's selected events.
        /// </summary>
        private void CalendarEventsView_KeyDown(object sender, KeyEventArgs e)
        {
            // When ViewModel is null the lifted comparison Count > 0 is false, so the body only
            // runs with a view model; Delete combined with any modifier is not handled here.
            if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.None && ViewModel?.CalendarScheduleViewModel2.SelectedItems.Count > 0)
            {
                ViewModel.DeleteEventsCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void NavigationHeader_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so a mouse press on the navigation header stops bubbling to the
            // ancestors.
            e.Handled = true;
        }

        private void UserControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Linear search for the first entry matching the key and exact modifier state; for
            // example, Ctrl+Shift with a key does not match an entry defined with Ctrl alone.
            Action? shortcutFunction = shortcuts
                .Where(s => s.Key.Modifiers == e.KeyboardDevice.Modifiers && s.Key.Key == e.Key)
                .Select(x => x.Value)
                .FirstOrDefault();

            if (shortcutFunction != null)
            {
                // Marked handled before running the action, so the key does not reach child
                // controls.
                e.Handled = true;
                shortcutFunction();
            }
        }
    }
}

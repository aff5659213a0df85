/*
 * Extends the RadScheduleView calendar control so that organizer appointments are edited, deleted
 * and created through the application's global commands rather than the control's own dialogs.
 * Occurrences are looked up by component identifier, folder id, recurrence id and start time. When
 * outside changes arrive through CalendarAppointmentsModified, the user's current edit is saved
 * into an EditState and cancelled. Each update is then applied with BeginEdit/Commit, and the edit
 * is restarted afterwards, rebuilding an exception occurrence if the edited one no longer exists.
 * Setting the FocusedAppointment dependency property restores and focuses the window, switches to
 * a day view and selects the matching occurrence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CommonServiceLocator;
using IocContainer;
using QuareFen.Wpf.Dialogs;
using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Wpf.Core;
using GalreRex.Organizer.Wpf.Data;
using GalreRex.Organizer.Wpf.Data.Extensions;
using GalreRex.Organizer.Wpf.Dialogs;
using GalreRex.Organizer.Wpf.Ioc;
using GalreRex.Organizer.Wpf.Models.Notifications;
using GalreRex.Organizer.Wpf.ServiceInterfaces;
using GalreRex.Organizer.Wpf.ViewModels;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using GalreRex.Framework;
using GalreRex.Organizer.Wpf.Controls.ScheduleView.Models;
using Microsoft.Toolkit.Uwp.Notifications;
using GalreRex.Organizer.Wpf.Controls.ScheduleView.EventArguments;
using ILogger = GalreRex.Framework.ILogger;
using MiraLor.Localization;
using GalreRex.Organizer.Wpf.Models;
using GalreRex.Organizer.Wpf.Services;
using Telerik.Windows;
using AppointmentItem = Telerik.Windows.Controls.AppointmentItem;
using AppointmentSelectionChangedEventArgs = Telerik.Windows.Controls.AppointmentSelectionChangedEventArgs;
using Occurrence = Telerik.Windows.Controls.ScheduleView.Occurrence;
using GalreRex.Organizer.Common.Contracts;
using GalreRex.Organizer.Storage.Operations.Read;
using GalreRex.Organizer.Storage.Operations.Write;
using GalreRex.Organizer.Wpf.Controls.CommonDialogs;
using GalreRex.Organizer.Wpf.Controls.Reminder;
using GalreRex.Organizer.Wpf.Resources.Colors;
using InlineAppointmentEventArgs = GalreRex.Organizer.Wpf.Controls.ScheduleView.EventArguments.InlineAppointmentEventArgs;



namespace GalreRex.Organizer.Wpf.Controls.ScheduleView
{
    /// <summary>
    /// Implements the appointments necessary for the organizer application
    /// </summary>
    public class ScheduleView : RadScheduleView
    {
        /// <summary>
        /// Set once by the constructor; the logger is written to only when ResumeEdit meets
        /// appointments whose identifiers or recurrence state don't fit together.
        /// </summary>
        private readonly GalreRex.Framework.ILogger logger;
        /// <summary>
        /// Edit, delete and new-event requests all go through these commands instead of the
        /// control's built-in dialogs.
        /// </summary>
        private readonly IGlobalCommands globalCommands;
        private readonly ICalendarAppointmentDialogService calendarAppointmentDialogService;
        private readonly IAppointmentDataCreatorService appointmentDataCreatorService;
        private readonly ILocalization localization;

        /// <summary>
        /// Runs once per type; FocusedAppointmentProperty has no initializer, so it is assigned
        /// here before any instance can read it.
        /// </summary>
        static ScheduleView()
        {
            FocusedAppointmentProperty = DependencyProperty.Register(
                nameof(FocusedAppointment),
                typeof(FocusedAppointment),
                typeof(ScheduleView),
                new FrameworkPropertyMetadata(OnFocusedAppointmentPropertyChanged));
            // The binding is registered on ScheduleViewBase, so it reaches every schedule view of
            // that base type; both handlers therefore check that the sender is a ScheduleView.
            RegisterCommand(
                ScheduleViewCommands.SelectAppointment,
                SelectAppointment,
                SelectAppointmentCanExecute);
        }

        /// <summary>
        /// Stores the injected services; the parameterless constructor below resolves the same five
        /// services from the service locator.
        /// </summary>
        public ScheduleView(
            GalreRex.Framework.ILogger logger,
            IGlobalCommands globalCommands, 
            ICalendarAppointmentDialogService calendarAppointmentDialogService,
            IAppointmentDataCreatorService appointmentDataCreatorService,
            ILocalization localization)
        {
            this.logger = logger;
            this.globalCommands = globalCommands;
            this.calendarAppointmentDialogService = calendarAppointmentDialogService;
            this.appointmentDataCreatorService = appointmentDataCreatorService;
            this.localization = localization;
            // We can't use this functionality without a whole lot more work because, for example, a component can have the same recurrenceId for different folders. The Telerik implementation doesn't provide access to all fields of an appointment
            // unfortunately
            AppointmentSelectionBehavior.IsSynchronizedWithCurrentItem = false;
        }

        /// <summary>
        /// Lets XAML create the control; the service locator must already be configured with all
        /// five services before the first instance is built.
        /// </summary>
        public ScheduleView() : 
            this(
                ServiceLocator.Current.GetInstance<ILogger>(),
                ServiceLocator.Current.GetInstance<IGlobalCommands>(),
                ServiceLocator.Current.GetInstance<ICalendarAppointmentDialogService>(),
                ServiceLocator.Current.GetInstance<IAppointmentDataCreatorService>(),
                ServiceLocator.Current.GetInstance<ILocalization>())
        {
            
        }

        public void CalendarAppointmentCreated(object sender, EventArguments.AppointmentCreatedEventArgs e)
        {
        }

        /// <summary>
        /// Runs when FocusedAppointment changes and does nothing unless the new value carries an
        /// occurrence with appointment data. It then restores and focuses the window, shows the
        /// first day view if one exists, moves to the occurrence's date, scrolls to it and selects
        /// it.
        /// </summary>
        private static void OnFocusedAppointmentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scheduleView = d as ScheduleView;
            var newFocusedAppointmentOccurrence = (e.NewValue as FocusedAppointment)?.Occurrence;
            var newFocusedAppointmentData = newFocusedAppointmentOccurrence?.GetAppointmentData();
            if (newFocusedAppointmentData != null)
            {
                // Looks for the occurrence the control itself currently generates with the same
                // component, folder, recurrence id and exact start; the lookup returns null when
                // none matches.
                IOccurrence occurrence = scheduleView.GetOccurrence(
                    newFocusedAppointmentData.ComponentIdentifier,
                    newFocusedAppointmentData.FolderId,
                    newFocusedAppointmentData.RecurrenceId,
                    newFocusedAppointmentData.Start);

                // If the control has no matching occurrence, the occurrence carried by
                // FocusedAppointment is used as it is.
                occurrence = occurrence ?? newFocusedAppointmentOccurrence;
                var mainWindow = Window.GetWindow(scheduleView);
                if (mainWindow != null && mainWindow.WindowState == WindowState.Minimized)
                {
                    mainWindow.WindowState = WindowState.Normal;
                }

                mainWindow?.Focus();

                // Only the first DayViewDefinition is used; when there is none, the active view
                // stays unchanged.
                var dayView = scheduleView.ViewDefinitions.OfType<DayViewDefinition>().FirstOrDefault();
                if (dayView != null)
                {
                    scheduleView.ActiveViewDefinition = dayView;
                }

                // The current date is moved first so the occurrence's day is the one shown before
                // scrolling to it.
                scheduleView.CurrentDate = occurrence.Start;

                scheduleView.ScrollIntoView(occurrence, true);

                // Before the control is loaded, the selection is queued on the dispatcher at
                // Loaded priority instead of being set right away.
                if (scheduleView.IsLoaded)
                {
                    scheduleView.SelectedAppointment = occurrence;
                }
                else
                {
                    scheduleView.Dispatcher.InvokeAsync(() =>
                    {
                        scheduleView.SelectedAppointment = occurrence;
                    }, DispatcherPriority.Loaded);
                }
            }

        }

        public FocusedAppointment FocusedAppointment
        {
            get => (FocusedAppointment)GetValue(FocusedAppointmentProperty);
            set => SetValue(FocusedAppointmentProperty, value);
        }

        public static readonly DependencyProperty FocusedAppointmentProperty;

        /// <summary>
        /// SelectedAppointment may be an appointment itself or an Occurrence that wraps one; the
        /// result is null when neither implements IAppointmentData.
        /// </summary>
        public IAppointmentData SelectedAppointmentData =>
            SelectedAppointment as IAppointmentData ??
            (SelectedAppointment as Occurrence)?.Appointment as IAppointmentData;

        /// <summary>
        /// Only component identifier and folder are compared, so any occurrence of the same series
        /// counts as selected. With nothing selected, the left sides are null and the result is
        /// false unless both of appointmentData's values are null as well.
        /// </summary>
        public bool IsAppointmentSelected(IAppointmentData appointmentData)
        {
            return (SelectedAppointmentData?.ComponentIdentifier == appointmentData.ComponentIdentifier) &&
                   (SelectedAppointmentData?.FolderId == appointmentData.FolderId);
        }

        /// <summary>
        /// Ctrl+Tab returns before base handling, so the control's own keyboard handling never sees
        /// it and the event stays unhandled for enclosing elements.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Control)
            {
                e.Handled = false;
                return;
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Clears the selection so it does not keep pointing at an appointment that has been
        /// deleted.
        /// </summary>
        public void CalendarAppointmentDeleted(object sender, EventArguments.AppointmentDeletedEventArgs e)
        {
            SelectedAppointment = null;
        }

        /// <summary>
        /// Among the master's exceptions that have an appointment, picks the start closest in
        /// absolute ticks to the selected start. For example, with a selected start of 10:00 and
        /// exceptions at 08:00 and 11:00, the deltas are 2h and 1h, so 11:00 is chosen. Ties go to
        /// the first exception, and DateTime.MinValue is returned when there are none.
        /// </summary>
        private DateTime GetNearestExceptionStartTime(IAppointment masterAppointment)
        {
            DateTime? exceptionStartDate = null;

            var exceptionStartDates = masterAppointment.RecurrenceRule?.Exceptions
                .Select(e => e.Appointment?.Start)
                .Where(e => e != null)
                .Select(e => e.Value);

            // The query is lazy, so Any, Min and FirstOrDefault each enumerate it again;
            // SelectedAppointment must be non-null here.
            var deltas = exceptionStartDates.Select(ex => new { ExeptionStartDate = ex, Delta = Math.Abs(SelectedAppointment.Start.Ticks - ex.Ticks) });
            if (deltas.Any())
            {
                var minDelta = deltas.Min(exd => exd.Delta);
                exceptionStartDate = deltas.FirstOrDefault(exd => exd.Delta == minDelta)?.ExeptionStartDate;
            }

            return exceptionStartDate ?? DateTime.MinValue;
        }

        /// <summary>
        /// Matches component, folder and recurrence id but not start, so when several occurrences
        /// share all three, the first in iteration order is returned; returns null when nothing
        /// matches.
        /// </summary>
        public Occurrence GetOccurrence(IAppointmentData appointmentData)
        {
            return ((IOccurrenceIterationProvider)this).GetOccurrences()
                .Where(o => ((o.GetAppointmentData()).ComponentIdentifier == appointmentData.ComponentIdentifier)
                && ((o.GetAppointmentData()).FolderId == appointmentData.FolderId)
                && ((o.GetAppointmentData()).RecurrenceId == appointmentData.RecurrenceId))
                .FirstOrDefault();
        }
        /// <summary>
        /// Compares the master's identifiers with the item's appointment and the occurrence start
        /// with the item's proxy start; SelectAppointment uses this when the item has no Occurrence
        /// of its own.
        /// </summary>
        public Occurrence GetOccurrence(AppointmentItem appointmentItem)
        {
            var appointment = (IAppointmentData)appointmentItem.Appointment;

            return ((IOccurrenceIterationProvider)this).GetOccurrences()
                .FirstOrDefault(
                    o => ((IAppointmentData)o.Master).ComponentIdentifier ==
                         appointment.ComponentIdentifier
                         && ((IAppointmentData)o.Master).FolderId == appointment.FolderId
                         && o.Start == appointmentItem.DataItemProxy.Start);
        }

        /// <summary>
        /// Narrows the list to the series by the master's identifiers, then requires both the
        /// occurrence's recurrence id and its exact start to match; FocusedAppointment uses this
        /// lookup.
        /// </summary>
        private Occurrence GetOccurrence(string componentIdentifier, ulong? folderId, long recurrenceId, DateTime startTime)
        {
            return ((IOccurrenceIterationProvider)this).GetOccurrences()
                .Where(
                    o => (o.Master as IAppointmentData).ComponentIdentifier == componentIdentifier
                         && (o.Master as IAppointmentData).FolderId == folderId)
                .ToList()
                .FirstOrDefault(
                    o => o.GetAppointmentData().RecurrenceId == recurrenceId
                        && o.Start == startTime);
        }

        // keep the same offset when the exception was created, but make sure to keep it within the master's defined start & end dates
        private void SelectNearestOccurrence(IAppointment masterAppointment)
        {
            var masterAppointmentData = masterAppointment as IAppointmentData;
            // Date drops the time, so the search starts at midnight of the selected day. For a
            // weekly Monday series selected on a Wednesday, this gives the next Monday's start.
            DateTime nearestOccurrenceStartDate = GetNearestOccurrence(masterAppointment, SelectedAppointment.Start.Date);

            // A default result means there is nothing to look for; GetNearestOccurrence falls back
            // to the master start, so this mainly guards a master that is not IAppointmentData.
            if (masterAppointmentData != null && nearestOccurrenceStartDate != default(DateTime))
            {
                var occurrences = ((IOccurrenceIterationProvider)this).GetOccurrences()
                    .Where(o =>
                        (o.Master as IAppointmentData).ComponentIdentifier == masterAppointmentData.ComponentIdentifier &&
                        (o.Master as IAppointmentData).FolderId == masterAppointmentData.FolderId)
                    .ToList();
                // The occurrence must start exactly at the computed time and carry the same
                // recurrence id as the currently selected appointment.
                var nearestOccurrence = occurrences
                    .Where(o => o.Start == nearestOccurrenceStartDate)
                    .Where(o => (o.Appointment as IAppointmentData).RecurrenceId ==
                                (SelectedAppointment.GetAppointment() as IAppointmentData).RecurrenceId)
                    .FirstOrDefault();

                if (nearestOccurrence == null)
                {
                    // The edited exception got moved further than the Master appointment's end date
                    // or before the master's start date
                    // This is because recurrence occurrences are treated as new appointments
                    DateTime nearestExceptionStartDate = GetNearestExceptionStartTime(masterAppointment);
                    // Falls back to the occurrence at the closest exception start; if that also
                    // finds nothing, the selection is left as it was.
                    nearestOccurrence = occurrences
                        .Where(o => o.Start == nearestExceptionStartDate)
                        .FirstOrDefault();
                }

                // SelectedAppointment is replaced only when a candidate was found.
                if (nearestOccurrence != null)
                {
                    SelectedAppointment = nearestOccurrence;
                }
            }
        }

        /// <summary>
        /// Matches on OriginalStart, the slot the occurrence had in the pattern before an exception
        /// moved it, so a moved exception is still found by its exception date. Returns null when
        /// the master isn't IAppointmentData or nothing matches.
        /// </summary>
        private Occurrence GetOccurrence(IAppointment masterAppointment, DateTime originalStartDate)
        {
            Occurrence occurrence = null;
            var masterAppointmentData = masterAppointment as IAppointmentData;

            if (masterAppointmentData != null)
            {
                occurrence = ((IOccurrenceIterationProvider)this).GetOccurrences()
                                .Where(o =>
                                    (o.Master as IAppointmentData).ComponentIdentifier == masterAppointmentData.ComponentIdentifier &&
                                    (o.Master as IAppointmentData).FolderId == masterAppointmentData.FolderId)
                                .Where(o => o.OriginalStart == originalStartDate)
                                .FirstOrDefault();
            }

            return occurrence;
        }

        // if isn't part of the master's recurrence rule, then we take date
        private DateTime GetNearestOccurrence(IAppointment masterAppointment, DateTime date)
        {
            // First takes the earliest pattern occurrence from date onward. If that is empty, it
            // takes the last one between the master start and date, and finally falls back to the
            // master start. For a daily series ending on the 10th asked about the 15th, the first
            // search is empty and the second yields the 10th. The master must have a
            // RecurrenceRule.
            var recurrencePattern = masterAppointment.RecurrenceRule.Pattern;
            var occurrence = recurrencePattern.GetOccurrences(masterAppointment.Start, date, DateTime.MaxValue).FirstOrDefault();
            // FirstOrDefault on an empty sequence gives default(DateTime), which is how an empty
            // search is detected here.
            if (occurrence == default(DateTime))
            {
                occurrence = recurrencePattern.GetOccurrences(masterAppointment.Start, masterAppointment.Start, date).LastOrDefault();
                if (occurrence == default(DateTime))
                {
                    // the appointment was created successfully, but this error handling should not be reached.
                    occurrence = masterAppointment.Start;
                }
            }

            return occurrence;
        }

        /// <summary>
        /// Builds an exception appointment from the master's rule and places it at the pattern
        /// occurrence nearest startTime, keeping the master's duration. For example, a 09:00–10:30
        /// master whose nearest occurrence starts Monday 09:00 yields a Monday 09:00–10:30
        /// exception.
        /// </summary>
        private IAppointment CreateNearestException(IAppointment masterAppointment, DateTime startTime)
        {
            DateTime occurrenceStartTime = GetNearestOccurrence(masterAppointment, startTime);
            var formerExceptionAppointment = masterAppointment.RecurrenceRule.CreateExceptionAppointment(masterAppointment);
            formerExceptionAppointment.Start = occurrenceStartTime;
            formerExceptionAppointment.End = occurrenceStartTime + (masterAppointment.End - masterAppointment.Start);
            return formerExceptionAppointment;
        }

        /// <summary>
        /// Snapshot of the control's edit session, holding enough to restart it after Cancel.
        /// ResumeEdit gives IsInlineEditing priority over IsAdding, and IsAdding over IsEditing.
        /// </summary>
        private readonly struct EditState
        {
            public IAppointment EditedAppointment { get; }
            public Occurrence EditedOccurrence { get; }
            public bool IsAdding { get; }
            public bool IsEditing { get; }
            public bool IsInlineEditing { get; }
            public string InlineAppointmentSubject { get; }
            public Slot SelectedSlot { get; }

            public EditState(IAppointment editedAppointment, Occurrence editedOccurrence, bool isAdding,
                bool isEditing, bool isInlineEditing, string inlineAppointmentSubject, Slot selectedSlot)
            {
                EditedAppointment = editedAppointment;
                EditedOccurrence = editedOccurrence;
                IsAdding = isAdding;
                IsEditing = isEditing;
                IsInlineEditing = isInlineEditing;
                InlineAppointmentSubject = inlineAppointmentSubject;
                SelectedSlot = selectedSlot;
            }
        }

        /// <summary>
        /// Records the edit state, including any subject typed so far in the inline editor, and
        /// then cancels the edit. The inline appointment reference is taken before Cancel and
        /// removed afterwards, so the placeholder is not left among the appointments while updates
        /// are applied; ResumeEdit re-creates it from the saved subject.
        /// </summary>
        private EditState PauseEdit()
        {
            var pausedState = new EditState(
                EditedAppointment,
                EditedOccurrence,
                IsAdding,
                IsEditing,
                IsInlineEditing,
                inlineEditedAppointmentItem?.Appointment?.Subject,
                SelectedSlot
            );

            var inlineEditAppointment = inlineEditedAppointmentItem?.Appointment;
            Cancel();

            if (inlineEditAppointment != null)
            {
                Remove(inlineEditAppointment);
            }

            return pausedState;
        }

        /// <summary>
        /// Restarts whichever edit PauseEdit captured; a state with no flag set does nothing.
        /// </summary>
        private void ResumeEdit(EditState pausedState)
        {
            if (pausedState.IsInlineEditing)
            {
                // The slot is restored first so the inline appointment is re-created in the slot
                // it was typed into.
                SelectedSlot = pausedState.SelectedSlot;
                CreateInlineAppointment(pausedState.InlineAppointmentSubject);
            }
            else if (pausedState.IsAdding)
            {
                var editedAppointment = pausedState.EditedAppointment;
                // Reopens the same new appointment object that was being added.
                CreateNew(editedAppointment);
            }
            else if (pausedState.IsEditing)
            {
                var editedAppointment = pausedState.EditedAppointment;
                var editedOccurrence = pausedState.EditedOccurrence;
                if (editedOccurrence != null)
                {
                    var master = editedOccurrence.Master;
                    // A recurring series needs special handling because its occurrences may have
                    // been regenerated or turned into exceptions by the update.
                    if (master.IsRecurring())
                    {
                        if (master is IAppointmentData masterData
                            && editedOccurrence.Appointment is IAppointmentData appData)
                        {
                            if (masterData.ComponentIdentifier == appData.ComponentIdentifier
                                && masterData.FolderId == appData.FolderId)
                            {
                                // An exception whose date equals the occurrence's OriginalStart
                                // and which still has an appointment means the edited exception
                                // survived the update.
                                var exception = master.RecurrenceRule.Exceptions.FirstOrDefault(e => e.ExceptionDate == editedOccurrence.OriginalStart && e.Appointment != null);
                                // Telerik doesn't return an occurrence in form of the edited appointment, but of the master appointment
                                if (exception != null)
                                {
                                    // Fetches the fresh occurrence of that exception by master and
                                    // exception date, so editing continues on the current object.
                                    var editedExceptionOccurrence = GetOccurrence(master, exception.ExceptionDate);
                                    BeginEdit(editedExceptionOccurrence);
                                }
                                else
                                {
                                    // if the original exception's start date was edited out of the master's start and end date, the exception get's removed
                                    // but we want to preserve it if it has been changed
                                    var formerExceptionAppointment = CreateNearestException(master, editedOccurrence.Start.Date);
                                    // Wraps the rebuilt exception in an occurrence and starts
                                    // editing it as a new occurrence, keeping the user's changes
                                    // to an exception that no longer exists in the series.
                                    var formerExceptionOccurrence = Occurrence.CreateException(master, formerExceptionAppointment, formerExceptionAppointment.Start);

                                    BeginEditNewOccurrence(formerExceptionOccurrence);
                                }
                            }
                            else
                            {
                                // On mismatched identifiers the error is logged and editing falls
                                // back to the old occurrence unchanged.
                                logger.Log(LogType.Error, "Master appointment's unique identifier is different than the child appointment's unique identifier");
                                BeginEdit(editedOccurrence);
                            }
                        }
                        else
                        {
                            logger.Log(LogType.Error, "Appointments don't implement IAppointmentData AND/OR are not recurring, but have children");
                            BeginEdit(editedOccurrence);
                        }
                    }
                    else
                    {
                        // A non-recurring master that still has an edited occurrence also falls
                        // back to editing that occurrence.
                        logger.Log(LogType.Error, "Appointments don't implement IAppointmentData AND/OR are not recurring, but have children");
                        BeginEdit(editedOccurrence);
                    }
                }
                else
                {
                    // Without an occurrence, the plain appointment is edited directly.
                    BeginEdit(editedAppointment);
                }
            }
        }

        /// <summary>
        /// Replaces the control's edit dialog by sending an edit notification with
        /// RecurrencePreference.Choose, leaving the series-or-single choice to the command's
        /// handler; the base implementation is not called.
        /// </summary>
        protected override void EditWithDialog(IAppointment appointment)
        {
            var occurrence = appointment.GetEventDataByComponentIdAndFolder();
            var eventNotification = occurrence.GetEditEventNotification(RecurrencePreference.Choose);
            globalCommands.EditEvents.Execute(eventNotification);
        }

        protected override void EditWithDialog(Occurrence occurrence)
        {
            var notification = occurrence.GetEventDataByComponentIdAndFolder().GetEditEventNotification(RecurrencePreference.Choose);
            globalCommands.EditEvents.Execute(notification);
        }

        /// <summary>
        /// Runs only when DataContext is a ScheduleViewModel and at least one of the appointments
        /// has a non-null Account. The notification sent comes from the view model's selection, not
        /// from the appointments argument.
        /// </summary>
        protected override void RemoveAppointmentsWithUI(IEnumerable<IOccurrence> appointments)
        {
            if (DataContext is ScheduleViewModel scheduleViewModel)
            {
                var appointmentDatas = appointments
                    .Select(o => o.GetAppointment())
                    .OfType<IAppointmentData>()
                    .Select(a => a.Account)
                    .FirstOrDefault(a => a != null);

                if (appointmentDatas != null)
                {
                    globalCommands.DeleteEvents.Execute(scheduleViewModel.AppointmentSelectionViewModel
                        .DeleteSelectedEventsNotification);
                }
            }
        }

        protected override void RemoveAppointmentWithUI(Occurrence occurrence)
        {
            // Deleting a single occurrence leaves both the recurrence scope and the response
            // handling set to Choose.
            var notification = occurrence.GetEventDataByComponentIdAndFolder().GetDeleteEventNotification(RecurrencePreference.Choose, DeleteEventResponsePreference.Choose);
            globalCommands.DeleteEvents.Execute(notification);
        }

        /// <summary>
        /// DataContext must be a ScheduleViewModel. Without a selected slot, the new event spans
        /// today's midnight to the next midnight; for example, at 15:30 it runs from 00:00 today to
        /// 00:00 tomorrow. Account and folder come from the view model's active context.
        /// </summary>
        public override void CreateAppointmentWithDialog(object parameter)
        {
            var viewModel = ((ScheduleViewModel) DataContext);
            var newEventNotification = new CreateEventNotification()
            {
                StartDate = SelectedSlot?.Start ?? DateTime.Now.Date,
                EndDate = SelectedSlot?.End ?? DateTime.Now.Date.AddDays(1),
                Account = viewModel.AccountContext.ActiveAccount,
                FolderId = viewModel.AccountContext.ActiveFolderId,
            };

            globalCommands.NewEvent.Execute(newEventNotification);
        }


        /// <summary>
        /// Reports success as soon as the view model has been handed the new appointment, and false
        /// when DataContext is not a ScheduleViewModel.
        /// </summary>
        protected override bool SaveInlineAppointment(Telerik.Windows.Controls.AppointmentCreatedEventArgs args)
        {
            bool isSaveSuccessful = false;
            if (DataContext is ScheduleViewModel scheduleViewModel)
            {
                //Add the appointment to the collection
                scheduleViewModel.QuickEditAppointmentCreated(args);

                isSaveSuccessful = true;
            }

            return isSaveSuccessful;
        }

        /// <summary>
        /// Pauses the user's edit first, because each update runs its own BeginEdit/Commit cycle on
        /// the control, and restores it after all updates. Updates whose target isn't an
        /// IAppointment, or for which BeginEdit returns false, are skipped.
        /// </summary>
        public void CalendarAppointmentsModified(object sender, EventArguments.AppointmentsModifiedEventArgs e)
        {            
            var pausedState = PauseEdit();

            foreach (var updateData in e.AppointmentUpdates)
            {
                if (updateData.AppointmentToUpdate is IAppointment appointmentToUpdate &&
                    BeginEdit(appointmentToUpdate))
                {                    
                    updateData.AppointmentToUpdate.UpdateFrom(updateData.UpdatedAppointment);
                    Commit();

                    // When the updated recurring series is the selected one, the selection is
                    // moved to its occurrence nearest the previously selected day.
                    if (IsAppointmentSelected(updateData.AppointmentToUpdate) && appointmentToUpdate.IsRecurring())
                    {
                        SelectNearestOccurrence(appointmentToUpdate);
                    }
                }
            }

            ResumeEdit(pausedState);
        }

        protected override void OnAppointmentSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnAppointmentSelectionChanged(e);
        }

        /// <summary>
        /// Implements the Recurrence behavior when dragging an event for change
        /// </summary>
        /// <param name="occurrence"></param>
        /// <param name="mode"></param>
        /// <param name="confirmedCallback"></param>
        public override void ShowRecurrenceChoiceDialogWindow(Occurrence occurrence, RecurrenceChoiceDialogMode mode,
            Action<RecurrenceMode> confirmedCallback)
        {
            // With no occurrence, the callback is never invoked.
            if (occurrence == null)
            {
                return;
            }

            // The localized text is a format string filled with the occurrence's subject; the same
            // Yes/No dialog is shown for every mode.
            string messageFormat = localization.Localize("OSM_Calendar_DragDropRecurrenceMessageDialog");
            var dialogWindow = new MessageBoxDialog() { MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Warning, MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo, Title = localization.Localize("OSM_DialogCaption"), Text = string.Format(messageFormat, occurrence.Appointment.Subject) };
            dialogWindow.ShowDialog();

            RecurrenceMode dialogResultAsRecurrence = RecurrenceMode.ThisAppointment;

            var dialogResult = dialogWindow.GetResult();
            // Only an explicit Yes chooses the whole series; No, closing the dialog or any other
            // result keeps ThisAppointment.
            if (dialogResult is QuareFen.Wpf.Dialogs.MessageBoxResult && (QuareFen.Wpf.Dialogs.MessageBoxResult)dialogResult == QuareFen.Wpf.Dialogs.MessageBoxResult.Yes)
            {
                dialogResultAsRecurrence = RecurrenceMode.Series;
            }

            confirmedCallback(dialogResultAsRecurrence);
        }

        protected override void OnActiveViewDefinitionChanged(ViewDefinitionBase oldValue, ViewDefinitionBase newValue)
        {
            base.OnActiveViewDefinitionChanged(oldValue, newValue);
            // Every view except the month view scrolls its time ruler to 08:00 after the switch.
            if (newValue is not MonthViewDefinition)
            {
                ScrollTimeRuler(TimeSpan.FromHours(8), false, true);
            }
        }

        /// <summary>
        /// Class-level bindings apply to all instances of the type, so the static handlers below
        /// get the control as sender.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed,
            CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(ScheduleViewBase),
                new CommandBinding(command, executed, canExecute));
        }

        private static void SelectAppointmentCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the command is raised on a ScheduleView with an AppointmentItem as
            // parameter.
            e.CanExecute = sender is ScheduleView && e.Parameter is AppointmentItem;
        }

        private static void SelectAppointment(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ScheduleView scheduleView && e.Parameter is AppointmentItem appointmentItem)
            {
                // Uses the item's own occurrence when it has one, otherwise looks one up by series
                // and start; the selection stays unchanged if neither exists.
                var occurrence = appointmentItem.Occurrence ?? scheduleView.GetOccurrence(appointmentItem);
                if (occurrence != null)
                {
                    scheduleView.SelectedAppointment = occurrence;
                }
                // The item gets keyboard focus even when no occurrence was found.
                appointmentItem.Focus();
            }
        }

        protected override void UpdateVisibleRange()
        {
            // The event is raised after the base has recalculated the range, so handlers see the
            // updated range.
            base.UpdateVisibleRange();
            VisibleRangeTextUpdated?.Invoke(this, new EventArgs());
        }

        public event EventHandler VisibleRangeTextUpdated;
    }
}

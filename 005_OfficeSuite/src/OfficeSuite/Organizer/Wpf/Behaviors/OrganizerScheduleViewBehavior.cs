/*
 * Attaches to a Telerik ScheduleView and guards appointment creation, editing and deletion. It
 * also moves the view to today whenever the time service reports a date change. The view's events
 * and the service's DateChanged are subscribed through WeakEventManager. Creating in a read-only
 * folder shows a message and is cancelled. Edits of read-only appointments, or of appointments
 * that are not IAppointmentData, are cancelled silently. Deleting a meeting with invitees opens a
 * cancellation dialog for the organizer or a decline dialog for an invitee. IsReadOnly and
 * IsOrganizer resolve the account, event dataset and folder for an appointment, and both fall back
 * to a default when any lookup fails.
 */
using System;
using System.Linq;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Services;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Organizer.Wpf.Behaviors
{
    using System.Windows;
    using System.Windows.Interactivity;
    using Framework;
    using Telerik.Windows.Controls;
    using Controls.ScheduleView;
    using CommonServiceLocator;
    using Core;
    using Organizer.Core;
    using Organizer.Wpf.Adapters;
    using QuareFen.Wpf.Dialogs;
    using Organizer.Wpf.Actions;
    using Organizer.Wpf.Enums;
    using Organizer.Wpf.ServiceInterfaces;
    using Organizer.Wpf.Windows;
    using OfficeSuite.Organizer.Wpf.Data;
    using Storage.Entities;
    using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
    using Telerik.Windows.Controls.ScheduleView.Unbound.Recurrence;
    using OfficeSuite.Calendar.Core;
    using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
    using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;
    using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

    public class OrganizerScheduleViewBehavior : Behavior<ScheduleView>
    {
        private readonly ILogger logger;
        private readonly ILocalizationService localizationService;
        private readonly ITimeChangedService timeChangedService;
        private readonly ICalendarApplication calendarApplication;

        /// <summary>
        /// Resolves every dependency from the service locator so the behavior can be declared in
        /// XAML without arguments.
        /// </summary>
        public OrganizerScheduleViewBehavior()
            : this(
                ServiceLocator.Current.GetInstance<ILogger>(),
                ServiceLocator.Current.GetInstance<ILocalizationService>(),
                ServiceLocator.Current.GetInstance<ITimeChangedService>(),
                ServiceLocator.Current.GetInstance<ICalendarApplication>())
        {
        }

        protected OrganizerScheduleViewBehavior(
            ILogger logger,
            ILocalizationService localizationService,
            ITimeChangedService timeChangedService,
            ICalendarApplication calendarApplication)
        {
            this.logger = logger;
            this.localizationService = localizationService;
            this.timeChangedService = timeChangedService;
            this.calendarApplication = calendarApplication;
        }

        protected override void OnAttached()
        {
            ScheduleViewBase scheduleView = this.AssociatedObject;

            // Weak subscriptions mean the schedule view and the time service do not keep this
            // behavior alive through their handler lists.
            WeakEventManager<ScheduleViewBase, AppointmentDeletingEventArgs>.AddHandler(scheduleView, "AppointmentDeleting", this.OnAppointmentDeleting);
            WeakEventManager<ScheduleViewBase, AppointmentEditingEventArgs>.AddHandler(scheduleView, "AppointmentEditing", this.OnAppointmentEditing);
            WeakEventManager<ScheduleViewBase, AppointmentCreatingEventArgs>.AddHandler(scheduleView, "AppointmentCreating", this.OnAppointmentCreating);

            WeakEventManager<ITimeChangedService, EventArgs>.AddHandler(timeChangedService, "DateChanged", this.OnDateChanged);

            base.OnAttached();
        }

        private void OnDateChanged(object sender, EventArgs e)
        {
            ScheduleViewBase scheduleView = this.AssociatedObject;
            if (scheduleView != null)
            {
                // Once the behavior is detached, AssociatedObject is null and the date change is
                // ignored.
                scheduleView.CurrentDate = DateTime.Now;
            }
        }

        private void OnAppointmentCreating(object sender, AppointmentCreatingEventArgs e)
        {
            // If the sender is not a ScheduleView or its DataContext is not a ScheduleViewModel,
            // creation proceeds without any check.
            var scheduleView = sender as ScheduleView;
            if (scheduleView?.DataContext is ScheduleViewModel scheduleViewModel)
            {
                // Read-only state comes from the view model's active account context, not from any
                // appointment.
                var isReadOnly = IsActiveFolderReadOnly(scheduleViewModel);
                if (isReadOnly)
                {
                    new MessageBoxDialog
                    {
                        Title = localizationService.Localize("OSM_Calendar_ReadonlyCalendarTitle"),
                        Text = localizationService.Localize("OSM_Calendar_CannotCreateAppointmentInReadOnlyCalendarMessage"),
                        MessageBoxImage = MessageBoxImage.Information,
                        MessageBoxButton = MessageBoxButton.OK,
                        Owner = Window.GetWindow(scheduleView),
                    }.ShowDialog();

                    // The creation is cancelled after the information dialog is closed, so no
                    // appointment is added.
                    e.Cancel = true;
                }
            }
        }

        private bool IsActiveFolderReadOnly(ScheduleViewModel scheduleViewModel)
        {
            return scheduleViewModel.AccountContext.IsFolderReadOnly;
        }

        /// <summary>
        /// Returns true only when the account, a non-empty event dataset and its folder are all
        /// found and the folder does not allow editing events. Any failed lookup, or a missing
        /// FolderId, leaves the appointment editable.
        /// </summary>
        private bool IsReadOnly(IAppointmentData appointmentData)
        {
            bool isReadOnly = false;

            ICalendarAccount account = calendarApplication.GetAccount<ICalendarAccount>(appointmentData.Account);
            if (account is object)
            {
                if (appointmentData.FolderId.HasValue)
                {
                    EventDataset eventDataset = account.Events.GetEventDataset(appointmentData.ComponentIdentifier, appointmentData.FolderId.Value);
                    if (eventDataset is object && eventDataset.Any())
                    {
                        // Looks up the folder by the dataset's own FolderId rather than by the
                        // appointment's folder id.
                        OfficeSuite.Calendar.Storage.Entities.Folder folder = account.Folders.GetFolder(eventDataset.FolderId);
                        if (folder is object)
                        {
                            isReadOnly = !folder.CanEditEvents();
                        }
                    }
                }
            }
            return isReadOnly;
        }

        private void OnAppointmentEditing(object sender, AppointmentEditingEventArgs e)
        {
            var scheduleView = sender as ScheduleView;
            // Uses the occurrence's appointment first, so an edit of one occurrence is checked
            // against the series' data.
            var appointmentData = e.Occurrence?.Appointment as IAppointmentData ?? e.Appointment as IAppointmentData;

            // Both cases cancel without a message.
            if (appointmentData == null || IsReadOnly(appointmentData))
            {
                e.Cancel = true;
                return;
            }

            // Only deletions made through the edit path are checked. Meetings with invitees go to
            // the organizer or invitee dialogs; otherwise a deleted exception occurrence needs a
            // plain confirmation. All other edits pass unchanged.
            if (e.IsDeleted && appointmentData.HasInvitees)
            {
                if (IsOrganizer(appointmentData))
                {
                    // The delete goes ahead only if the organizer chooses to send the
                    // cancellation.
                    e.Cancel = !ConfirmCancelRecurrentMeeting(scheduleView);
                }
                else
                {
                    var response = ConfirmInviteeDecline(scheduleView);

                    // Only a None result cancels; any other answer lets the deletion proceed.
                    e.Cancel = response == MessageBoxResult.None;
                }
            }
            else if (e.IsDeleted && e.Occurrence?.State == RecurrenceState.Exception)
            {
                e.Cancel = !ConfirmDeleteException(scheduleView);
            }
        }

        /// <summary>
        /// Returns the raw dialog result so callers decide both cancellation and, in
        /// OnAppointmentDeleting, whether an email is sent.
        /// </summary>
        private static MessageBoxResult ConfirmInviteeDecline(ScheduleView scheduleView)
        {
            var localization = ServiceLocator.Current.GetInstance<MiraLor.Localization.ILocalization>();
            var dialogType = DeleteConfirmationDialogType.InviteeDeclineConfirm;
            var dialog = new SchedulerConfirmationDialog(localization, dialogType);

            return dialog.ShowInviteeDeclineModal();
        }

        private bool ConfirmCancelRecurrentMeeting(ScheduleView scheduleView)
        {
            // With more than one selected appointment the standard confirmation is used, otherwise
            // the single-meeting one. Either is overridden below, for example when three are
            // selected and the first is this user's meeting with invitees, which gives
            // MeetingCancellationConfirm.
            var dialogType = scheduleView.SelectedAppointments.Count > 1
                ? DeleteConfirmationDialogType.StandardConfirm
                : DeleteConfirmationDialogType.SingleMeetingDeleteConfirm;

            var selectedOccurrence = scheduleView.SelectedAppointments?.FirstOrDefault();
            var appointment = selectedOccurrence?.GetAppointment();
            if (appointment is IAppointmentData appointmentData && IsOrganizer(appointmentData) && appointmentData.HasInvitees)
            {
                dialogType = DeleteConfirmationDialogType.MeetingCancellationConfirm;
            }

            var localization = ServiceLocator.Current.GetInstance<MiraLor.Localization.ILocalization>();
            var dialog = new SchedulerConfirmationDialog(localization, dialogType);
            var result = dialog.ShowCancelMeetingModal();

            // Any result other than SendCancellation counts as not confirmed.
            return result == CancelMeetingDialogResult.SendCancellation;
        }

        private bool ConfirmDeleteException(ScheduleView scheduleView)
        {
            var localization = ServiceLocator.Current.GetInstance<MiraLor.Localization.ILocalization>();
            var dialogType = DeleteConfirmationDialogType.StandardConfirm;
            var dialog = new SchedulerConfirmationDialog(localization, dialogType);
            var results = dialog.ShowConfirmDeleteModal();

            // Only Yes confirms deleting the exception occurrence.
            return results == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Defaults to true, so the user counts as organizer unless a non-empty dataset yields an
        /// event with a non-empty organizer email. Example: organizer a@x, account address b@x
        /// gives false; an event with no organizer email gives true.
        /// </summary>
        private bool IsOrganizer(IAppointmentData appointmentData)
        {
            bool isOrganizer = true;

            ICalendarAccount account = calendarApplication.GetAccount<ICalendarAccount>(appointmentData.Account);
            if (account is object)
            {
                if (appointmentData.FolderId.HasValue)
                {
                    EventDataset eventDataset = account.Events.GetEventDataset(appointmentData.ComponentIdentifier, appointmentData.FolderId.Value);
                    if (eventDataset is object && eventDataset.Any())
                    {
                        // Only the first event of the dataset is checked.
                        OfficeSuite.Calendar.Storage.Entities.CalendarEvent calendarEvent = eventDataset.FirstOrDefault();
                        if (!string.IsNullOrEmpty(calendarEvent.GetOrganizerEmail()))
                        {
                            string userAddress = calendarApplication.GetMailAddress(appointmentData.Account);
                            // Compares the event's organizer with the mail address of the
                            // appointment's own account.
                            isOrganizer = calendarEvent.OrganizerEmailEquals(userAddress);
                        }
                    }
                }
            }

            return isOrganizer;
        }

        /// <summary>
        /// Only appointments with invitees are checked; all others are deleted without a prompt.
        /// </summary>
        private void OnAppointmentDeleting(object sender, AppointmentDeletingEventArgs e)
        {
            var scheduleView = sender as ScheduleView;
            var appointmentData = e.Appointment as IAppointmentData;
            if (appointmentData != null && appointmentData.HasInvitees)
            {
                if (!IsOrganizer(appointmentData))
                {
                    var result = ConfirmInviteeDecline(scheduleView);
                    
                    // For an invitee, Yes deletes and sends the decline email, None cancels, and
                    // any other result deletes without sending an email.
                    e.Options.SendEmail = result == MessageBoxResult.Yes;
                    e.Cancel = result == MessageBoxResult.None;
                }
                else if (e.Appointment.RecurrenceRule != null)
                {
                    e.Cancel = !ConfirmCancelRecurrentMeeting(scheduleView);
                }
            }
        }
    }
}

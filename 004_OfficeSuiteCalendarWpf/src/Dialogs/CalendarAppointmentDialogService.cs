/*
 * Picks which event of a dataset an action applies to and opens the modal confirmation dialogs for
 * deleting and declining events. GetAppointmentOfChoice chooses between a single occurrence and
 * the root of a recurring series, asking the user when the preference calls for it. The other
 * public methods each open a SchedulerConfirmationDialog owned by the given window and turn its
 * result into a yes-or-no decision for the caller.
 */
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.Windows;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Windows;
using System.Linq;
using System.Windows;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Calendar.Wpf.Dialogs
{
    internal class CalendarAppointmentDialogService : ICalendarAppointmentDialogService
    {
        public CalendarAppointmentDialogService()
        {
        }

        public Storage.Entities.CalendarEvent GetAppointmentOfChoice(EventDataset dataset, long recurrenceId, RecurrencePreference preference, RecurrenceChoiceDialogMode dialogMode, Window owner, bool childrenShareRootRemoteId)
        {
            // The default result is the dataset's first event. It is kept whenever no branch below
            // replaces it, for example when the root is not recurring, or when the preference
            // lacks Choose and is not exactly Occurrence.
            Storage.Entities.CalendarEvent calendarEvent = dataset.FirstOrDefault();

            if (dataset.Root?.RecurrenceType == EventRecurrenceType.Recurring)
            {
                Storage.Entities.CalendarEvent occurrence = dataset.Where(c => c.RecurrenceId == recurrenceId).FirstOrDefault();

                if (occurrence == null)
                {
                    // An occurrence without its own stored event is created from the dataset for
                    // this recurrence id.
                    occurrence = dataset.CreateOccurrence(recurrenceId, childrenShareRootRemoteId);
                }

                if (preference.HasFlag(RecurrencePreference.Choose))
                {
                    // With Choose, Occurrence preselects Occurrence; otherwise the dialog is
                    // shown.
                    RecurrenceMode choice = preference.HasFlag(RecurrencePreference.Occurrence) ? RecurrenceMode.Occurrence : RecurrenceMode.Series;

                    // if can not use preference, go to mode choice dialog
                    if (choice == RecurrenceMode.Series || occurrence == null)
                    {
                        AppointmentRecurrencyTypeDialog recurrenceChoiceDialog = new AppointmentRecurrencyTypeDialog() { Owner = owner };
                        recurrenceChoiceDialog.Show(dialogMode);
                        // The dialog result overrides the preselection. A result other than
                        // Occurrence or Series leaves the default first event in place.
                        choice = recurrenceChoiceDialog.DialogWithRadioResult;
                    }

                    if (choice == RecurrenceMode.Occurrence)
                    {
                        calendarEvent = occurrence;
                    }
                    else if (choice == RecurrenceMode.Series)
                    {
                        // The whole series: its root, as the Recurrence preference gives it.
                        calendarEvent = dataset.Root;
                    }
                }
                else if (preference == RecurrencePreference.Occurrence)
                {
                    calendarEvent = occurrence;
                }
            }
            else if (dataset.Root == default)
            {
                // Without a root, the event is matched by recurrence id alone, and the result is
                // null if nothing matches.
                calendarEvent = dataset.FirstOrDefault(ev => ev.RecurrenceId == recurrenceId);
            }

            return calendarEvent;
        }

        public bool ShowDeleteEventDialog(Window owner)
        {
            bool deleteAppointment = false;

            SchedulerConfirmationDialog schedulerConfirmationDialog = new SchedulerConfirmationDialog(DeleteConfirmationDialogType.StandardConfirm)
            {
                ParentWindow = owner
            };

            MessageBoxResult dialogResult = schedulerConfirmationDialog.ShowConfirmDeleteModal();

            // Only an explicit Yes deletes; any other result returns false.
            if (dialogResult == MessageBoxResult.Yes)
            {
                deleteAppointment = true;
            }

            return deleteAppointment;
        }

        public bool ShowConfirmSendDeclineResponseDialog(Window owner, Storage.Entities.CalendarEvent calendarEvent, bool isOrganizer, out bool sendDeclineResponse)
        {
            bool applyDecline = true;
            sendDeclineResponse = false;

            // With no attendees nothing is asked: the decline applies and no response is sent.
            if (calendarEvent.Attendees.Any())
            {
                if (isOrganizer)
                {
                    // An organizer applies the decline and sends the response only when the dialog
                    // returns SendCancellation; otherwise both stay false.
                    applyDecline = ConfirmCancelRecurrentMeeting(owner, calendarEvent, isOrganizer);
                    if (applyDecline)
                    {
                        sendDeclineResponse = true;
                    }
                }
                else
                {
                    MessageBoxResult result = ConfirmInviteeDecline(owner);
                    // Yes applies the decline and sends a response, and No applies it without one.
                    // Any other result applies nothing.
                    sendDeclineResponse = result == MessageBoxResult.Yes;
                    applyDecline = result == MessageBoxResult.Yes || result == MessageBoxResult.No;
                }
            }
            return applyDecline;
        }

        private MessageBoxResult ConfirmInviteeDecline(Window owner)
        {
            SchedulerConfirmationDialog schedulerConfirmationDialog = new SchedulerConfirmationDialog(DeleteConfirmationDialogType.InviteeDeclineConfirm)
            {
                ParentWindow = owner
            };

            return schedulerConfirmationDialog.ShowInviteeDeclineModal();
        }

        private bool ConfirmCancelRecurrentMeeting(Window owner, Storage.Entities.CalendarEvent calendarEvent, bool isOrganizer)
        {
            DeleteConfirmationDialogType deleteConfirmationDialogType = DeleteConfirmationDialogType.StandardConfirm;
            // From its only caller, the event is non-null, the user is the organizer and there are
            // attendees, so the meeting-cancellation dialog is the one shown.
            if (calendarEvent != null && isOrganizer && calendarEvent.Attendees.Any())
            {
                deleteConfirmationDialogType = DeleteConfirmationDialogType.MeetingCancellationConfirm;
            }

            var dialogResult = new SchedulerConfirmationDialog(deleteConfirmationDialogType) { ParentWindow = owner }.ShowCancelMeetingModal();
            return dialogResult == CancelMeetingDialogResult.SendCancellation;

        }

        public bool ShowDeleteRecurringEventWithOverriddenMeetingsDialog(Window owner)
        {
            bool deleteAppointment = false;

            SchedulerConfirmationDialog schedulerConfirmationDialog = new SchedulerConfirmationDialog(DeleteConfirmationDialogType.StandardConfirm)
            {
                ParentWindow = owner
            };

            MessageBoxResult dialogResult = schedulerConfirmationDialog.ShowConfirmDeleteRecurringEventWithOverriddenMeetingsModal();

            // As in ShowDeleteEventDialog, only Yes confirms.
            if (dialogResult == MessageBoxResult.Yes)
            {
                deleteAppointment = true;
            }

            return deleteAppointment;
        }
    }
}

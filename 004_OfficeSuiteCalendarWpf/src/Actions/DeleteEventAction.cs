/*
 * Deletes the calendar events named in a delete notification, choosing for each one whether to
 * remove a single overridden occurrence, a meeting with other attendees, or a plain event.
 * ProcessEventNotifications groups the notification's events by account and walks the unique
 * events. It loads each dataset and folder through the base class and hands deletable ones to
 * TryRemoveAppointment. That method resolves the user's address and organizer status, lets the
 * dialog service pick the target event, and routes it to one of three helpers. The helpers confirm
 * through dialogs or the stored response preference and then call the editor or remover service;
 * each result is written back to the notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.Helpers;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public class DeleteEventAction : ManipulateEventAction<DeleteEventNotification, object>
    {
        /// <summary>
        /// Removes one overridden occurrence by editing the dataset instead of deleting the whole
        /// series. With the Dialog preference the user confirms and picks whether to send a
        /// decline. Any other preference removes at once and sends a response only for SendDecline.
        /// </summary>
        protected DeleteEventResult TryRemoveOverridenOccurrence(
            Window parentWindow,
            Account account,
            EventDataset dataset,
            CalendarEvent overridenOccurrence,
            long recurrenceId,
            DeleteEventResponsePreference deletePreference,
            bool isOrganizer)
        {
            // Stays Error when the user cancels the dialog.
            DeleteEventResult deleteResult = DeleteEventResult.Error;
            bool shouldRemove = false;
            bool sendEmail = false;
            if (deletePreference == DeleteEventResponsePreference.Dialog)
            {
                shouldRemove = CalendarAppointmentDialogService.ShowConfirmSendDeclineResponseDialog(parentWindow, overridenOccurrence, isOrganizer, out sendEmail);
            }
            else
            {
                sendEmail = deletePreference == DeleteEventResponsePreference.SendDecline;
            }
            // shouldRemove only counts in dialog mode; every non-dialog preference removes without
            // asking.
            if (shouldRemove || (deletePreference != DeleteEventResponsePreference.Dialog))
            {
                dataset.RemoveEvent(overridenOccurrence);
                // The occurrence is first dropped from the in-memory dataset, so Edit receives the
                // dataset without it; the response-only mail option is chosen only when sendEmail
                // is set.
                AppointmentDataEditorService.Edit(account, dataset, sendEmail ? SendEmailOptions.ResponseOnly : SendEmailOptions.NoMail);
                deleteResult = DeleteEventResult.AppointmentDeleted;
            }

            return deleteResult;
        }

        /// <summary>
        /// Deletes the whole meeting through the remover service when the user is the organizer, or
        /// when the event has attendees and the folder belongs to the current principal. Otherwise
        /// it returns IsNotPrincipalFolderAndNotAnAttendee without any prompt.
        /// </summary>
        protected DeleteEventResult TryRemoveMeeting(
            Window parentWindow,
            Account account,
            EventDataset dataset,
            CalendarEvent calendarEvent,
            bool isCurrentPrincipal,
            bool isOrganizer,
            DeleteEventResponsePreference deletePreference)
        {
            DeleteEventResult deleteResult = DeleteEventResult.Error;
            bool sendEmail = false;

            if (isOrganizer || (calendarEvent.Attendees.Any() && isCurrentPrincipal))
            {
                bool showConfirmDialog = false;

                if (deletePreference == DeleteEventResponsePreference.Dialog)
                {
                    showConfirmDialog = CalendarAppointmentDialogService.ShowConfirmSendDeclineResponseDialog(parentWindow, calendarEvent, isOrganizer, out sendEmail);
                }
                else
                {
                    sendEmail = deletePreference == DeleteEventResponsePreference.SendDecline;
                }
                // Example: Delete skips the dialog and removes without mail, SendDecline removes
                // with mail, and Dialog removes only if the user confirms, with the mail choice
                // taken from the dialog.
                if (showConfirmDialog || (deletePreference != DeleteEventResponsePreference.Dialog))
                {
                    AppointmentDataRemoverService.Remove(account, dataset, new DeleteAppointmentOptions() { SendEmail = sendEmail });
                    deleteResult = DeleteEventResult.AppointmentDeleted;
                }
            }
            else
            {
                deleteResult = DeleteEventResult.IsNotPrincipalFolderAndNotAnAttendee;
            }

            return deleteResult;
        }

        /// <summary>
        /// Handles events whose chosen item has no attendee other than the user. deleteConfirmed
        /// starts true, so an event is removed without a prompt unless one of the dialogs below
        /// runs and is declined.
        /// </summary>
        private DeleteEventResult TryRemoveEvent(
            Window parentWindow,
            Account account,
            EventDataset dataset,
            CalendarEvent @event,
            string emailAddress,
            bool askForConfirmation)
        {
            DeleteEventResult deleteResult = DeleteEventResult.Error;
            bool deleteConfirmed = true;
            if (@event.RecurrenceType == EventRecurrenceType.Series)
            {
                // Because the caller only gets here when the chosen event has no foreign attendee,
                // a match here comes from another item in the dataset, such as an overridden
                // occurrence. askForConfirmation is not consulted for a series.
                if (dataset.Any(x => x.Attendees.Any(a =>
                    !EmailAddressExtensions.EmailEquals(a, emailAddress))))
                {
                    deleteConfirmed = CalendarAppointmentDialogService.ShowDeleteRecurringEventWithOverriddenMeetingsDialog(parentWindow);
                }
            }
            else if (askForConfirmation)
            {
                // A non-series event prompts only when the notification asks for confirmation.
                deleteConfirmed = CalendarAppointmentDialogService.ShowDeleteEventDialog(parentWindow);
            }
            if (deleteConfirmed)
            {
                // This path always asks the remover to send mail, unlike the meeting path, which
                // takes the mail choice from the preference or the dialog.
                AppointmentDataRemoverService.Remove(account, dataset, new DeleteAppointmentOptions() { SendEmail = true });
                deleteResult = DeleteEventResult.AppointmentDeleted;
            }
            return deleteResult;
        }

        /// <summary>
        /// Picks the event to delete and dispatches it to the matching helper. deletedMode reports
        /// whether a series or an occurrence was targeted; it stays noRecurrence when nothing was
        /// picked.
        /// </summary>
        protected DeleteEventResult TryRemoveAppointment(
            Window parentWindow,
            Account account,
            EventDataset dataset,
            Folder folder,
            DateTime exceptionDate,
            bool askForConfirmation,
            DeleteEventResponsePreference deletePreference,
            RecurrencePreference recurrencePreference,
            out RecurrenceMode deletedMode)
        {
            deletedMode = RecurrenceMode.noRecurrence;

            DeleteEventResult deleteResult = DeleteEventResult.Error;
            // First requires a non-empty dataset, which ProcessEventNotifications checks before
            // calling.
            CalendarEvent root = dataset.First();

            var emailAddress = this.Application?.GetMailAddress(account);

            // An event without an organizer address counts as organized by the user. A null
            // Application leaves emailAddress null.
            bool isOrganizer = root.OrganizerAddress == null || root.OrganizerEmailEquals(emailAddress);

            // The local exception date is turned into the dataset's recurrence id. The dialog
            // service uses that id and recurrencePreference to choose the event, and a null choice
            // leaves the result at Error.
            long recurrenceId = dataset.GetRecurrenceIdFromLocalDateTime(exceptionDate);
            CalendarEvent calendarEvent = CalendarAppointmentDialogService.GetAppointmentOfChoice(
                dataset,
                recurrenceId,
                recurrencePreference,
                RecurrenceChoiceDialogMode.Delete,
                parentWindow);
            if (calendarEvent != null)
            {
                deletedMode = calendarEvent.RecurrenceType == EventRecurrenceType.Series ? RecurrenceMode.series : RecurrenceMode.occurrence;
                DeleteEventResponsePreference responsePreference = deletePreference;
                // When the user's status on the chosen event is Organizer, the preference is
                // forced to Delete, so no dialog appears and no decline is sent.
                if (calendarEvent.EventStatus == ParticipationStatus.Organizer)
                {
                    responsePreference = DeleteEventResponsePreference.Delete;
                }
                // A chosen event that is not the dataset root is an overridden occurrence and is
                // removed alone. The root, or any event in a dataset without a root, falls through
                // to the whole-dataset paths.
                if (dataset.HasRoot && calendarEvent != dataset.Root)
                {
                    deleteResult = TryRemoveOverridenOccurrence(parentWindow, account, dataset, calendarEvent, recurrenceId, responsePreference, isOrganizer);
                }
                else
                {
                    //can be removed right away
                    if (calendarEvent.Attendees.Any(x => !x.EmailEquals(emailAddress)))
                    {
                        // Any attendee whose address differs from the user's makes the event a
                        // meeting.
                        deleteResult = TryRemoveMeeting(parentWindow, account, dataset, calendarEvent, folder.IsCurrentPrincipal, isOrganizer, responsePreference);
                    }
                    else
                    {
                        deleteResult = TryRemoveEvent(parentWindow, account, dataset, calendarEvent, emailAddress, askForConfirmation);
                    }
                }
            }
            return deleteResult;
        }

        /// <summary>
        /// eventsToDelete holds, per account, the events still waiting to be deleted. A unique
        /// event is handled only while a pending entry with the same Identifier and Criteria
        /// remains for its account.
        /// </summary>
        protected override object ProcessEventNotifications(DeleteEventNotification notification, Window parentWindow)
        {
            //to prevent the case of repeating Identifier, foldedId & ExceptionDate at the saaem time
            //ex: delete the first occurrence of a recurring event & all future events (Choose Remove All)
            //New behavior: 
            //1) if the event is recurring (MODE: Series), we delete first the entire event
            //2) Occurrences are deleted singularly
            Dictionary<Account, List<ManipulateEventData>> eventsToDelete = notification.Events
                    .GroupBy(e => e.Account)
                    .ToDictionary(g => g.Key, g => g.ToList());

            // The loop runs over UniqueEvents, while the pending check uses the full Events list
            // grouped above.
            foreach (ManipulateEventData eventData in notification.UniqueEvents)
            {
                EventDataset dataset = this.GetDataset(eventData);

                if (dataset != null && dataset.Any())
                {
                    Folder folder = this.GetFolder(eventData.Account, dataset.FolderId);
                    // The dictionary indexer is used, so every account in UniqueEvents is expected
                    // to appear in Events. Folders that refuse deletes are skipped silently.
                    if (folder != null && folder.CanDeleteEvents()
                        && eventsToDelete[eventData.Account].Any(e => e.Identifier == eventData.Identifier && e.Criteria == eventData.Criteria))
                    {
                        RecurrenceMode deletedMode;
                        notification.Result = this.TryRemoveAppointment(parentWindow, eventData.Account, dataset, folder, eventData.ExceptionDate, notification.AskForConfirmation, notification.ResponseType, notification.RecurrencePreference, out deletedMode);

                        // An Error result, including a cancelled dialog, stops the loop and stays
                        // on the notification.
                        if (notification.Result == DeleteEventResult.Error)
                        {
                            break;
                        }

                        if (deletedMode == RecurrenceMode.noRecurrence)
                        {
                            break;
                        }
                        else if (notification.Result == DeleteEventResult.AppointmentDeleted && deletedMode == RecurrenceMode.series)
                        {
                            //The Events were deleted, we need also to remove them from the remaining Events to delete
                            eventsToDelete[eventData.Account].RemoveAll(e => e.Identifier == eventData.Identifier && e.Criteria == eventData.Criteria);
                        }
                    }
                }
            }

            // The outcome travels in notification.Result, which holds the value from the last
            // event processed.
            return null;
        }
    }
}

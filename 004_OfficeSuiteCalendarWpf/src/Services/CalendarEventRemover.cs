/*
 * Deletes the appointments named in a delete notification, one distinct event at a time.
 * RemoveAppointment loads each dataset and folder and skips events whose folder forbids deletion
 * or whose series was already deleted earlier in the loop. It hands the rest to
 * TryRemoveAppointment, which asks the dialog service which appointment to delete and routes it to
 * one of three paths. An overridden occurrence is cut from the dataset and the dataset is saved
 * through the editor service. A meeting with other attendees, or a plain event, is removed through
 * the remover service.
 */
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Organizer.Core.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Linq;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf;
using QuareFen.Wpf.Controls;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.DataServices;
using OfficeSuite.Calendar.Domain;
using OfficeSuite.Calendar.RecurrenceCalculations;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Extensions;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Calendar.Wpf.Services
{
	internal class CalendarEventRemover : ManipulateEventService,
		ICalendarEventRemover
	{
		public CalendarEventRemover(IApplication application, IAppointmentWindowFactoryService appointmentWindowFactoryService, IAppointmentDataEditorService appointmentDataEditorService, IAppointmentDataRemoverService appointmentDataRemoverService, ICalendarAppointmentDialogService calendarAppointmentDialogService) : base(application, appointmentWindowFactoryService, appointmentDataEditorService, appointmentDataRemoverService, calendarAppointmentDialogService)
		{
		}

		/// <summary>
		/// Removes a single overridden occurrence by deleting it from the dataset and saving the
		/// remaining dataset through the editor service, so the series itself survives. The method
		/// returns Deleted unless the Choose dialog is declined.
		/// </summary>
		private DeleteEventResult TryRemoveOverridenOccurrence(Window parentWindow, Account account, EventDataset dataset, CalendarEvent overridenOccurrence, long recurrenceId, DeleteEventResponsePreference deletePreference, bool isOrganizer)
		{
			DeleteEventResult result = DeleteEventResult.Canceled;

			var dialogResult = false;
			var sendEmail = false;
			// Only the Choose preference shows a dialog; the other preferences decide sendEmail
			// directly and skip confirmation.
			if (deletePreference == DeleteEventResponsePreference.Choose)
			{
				dialogResult = calendarAppointmentDialogService.ShowConfirmSendDeclineResponseDialog(parentWindow, overridenOccurrence, isOrganizer, out sendEmail);
			}
			else
			{
				sendEmail = deletePreference == DeleteEventResponsePreference.SendResponse;
			}

			// With Choose, only a confirmed dialog continues; any other preference proceeds at
			// once without asking.
			if (dialogResult || deletePreference != DeleteEventResponsePreference.Choose)
			{
				dataset.RemoveEvent(overridenOccurrence);

				// The response mail follows sendEmail: for example, SendResponse maps to SendEmail
				// and NoResponse maps to DontSend.
				appointmentDataEditorService.Edit(account, dataset, sendEmail ? SendEmailOptions.SendEmail : SendEmailOptions.DontSend);
				result = DeleteEventResult.Deleted;
			}

			return result;
		}

		/// <summary>
		/// Deletes a meeting dataset through the remover with the chosen response-mail setting. It
		/// returns Canceled when the Choose dialog is declined and Ignore when the user is not
		/// allowed to delete the meeting.
		/// </summary>
		private DeleteEventResult TryRemoveMeeting(Window parentWindow, Account account, EventDataset dataset, CalendarEvent calendarEvent, bool isCurrentPrincipal, bool isOrganizer, DeleteEventResponsePreference deletePreference)
		{
			DeleteEventResult result = DeleteEventResult.Canceled;
			var sendEmail = false;
			// Non-organizers may delete only when the event has attendees and the folder belongs
			// to the current principal; otherwise the result is Ignore with no dialog.
			if (isOrganizer || (calendarEvent.Attendees.Any() && isCurrentPrincipal))
			{
				var dialogResult = false;
				if (deletePreference == DeleteEventResponsePreference.Choose)
				{
					dialogResult = calendarAppointmentDialogService.ShowConfirmSendDeclineResponseDialog(parentWindow, calendarEvent, isOrganizer, out sendEmail);
				}
				else
				{
					sendEmail = deletePreference == DeleteEventResponsePreference.SendResponse;
				}

				if (dialogResult || deletePreference != DeleteEventResponsePreference.Choose)
				{
					appointmentDataRemoverService.Remove(account, dataset, new DeleteAppointmentOptions()
					{
						SendEmail = sendEmail
					});
					result = DeleteEventResult.Deleted;
				}
			}
			else
			{
				result = DeleteEventResult.Ignore;
			}

			return result;
		}

		/// <summary>
		/// Deletes an event whose attendees are only the account itself. For a recurring event, a
		/// dialog appears only when some event in the dataset lists another attendee, and
		/// askForConfirmation is not consulted. For a single event, the dialog depends on
		/// askForConfirmation alone. Removal always requests that mail be sent.
		/// </summary>
		private DeleteEventResult TryRemoveEvent(Window parentWindow, Account account, EventDataset dataset, CalendarEvent @event, string emailAddress, bool askForConfirmation)
		{
			DeleteEventResult result = DeleteEventResult.Canceled;
			var checkConfirmation = true;
			if (@event.RecurrenceType == EventRecurrenceType.Recurring)
			{
				if (dataset.Any(x => x.Attendees.Any(a => !a.EmailEquals(emailAddress))))
				{
					checkConfirmation = calendarAppointmentDialogService.ShowDeleteRecurringEventWithOverriddenMeetingsDialog(parentWindow);
				}
			}
			else if (askForConfirmation)
			{
				checkConfirmation = calendarAppointmentDialogService.ShowDeleteEventDialog(parentWindow);
			}
	
			if (checkConfirmation)
			{
				appointmentDataRemoverService.Remove(account, dataset, new DeleteAppointmentOptions()
				{
					SendEmail = true
				});
				result = DeleteEventResult.Deleted;
			}

			return result;
		}
		
		/// <summary>
		/// Picks the appointment to delete and dispatches it to the matching removal path.
		/// deletedMode reports whether a series or a single occurrence was chosen. It stays None,
		/// with result Canceled, when the choice dialog returns no appointment.
		/// </summary>
		private DeleteEventResult TryRemoveAppointment(Window parentWindow, Account account, EventDataset dataset, Folder folder, long recurrenceId, bool askForConfirmation, DeleteEventResponsePreference deletePreference, RecurrencePreference recurrencePreference, out RecurrenceMode deletedMode)
		{
			deletedMode = RecurrenceMode.None;
			DeleteEventResult result = DeleteEventResult.Canceled;
			var first = dataset.First();
			// If application is null, emailAddress is null for the organizer and attendee checks
			// below.
			var emailAddress = application?.GetMailAddress(account);
			// The account counts as organizer when the first event has no organizer address or its
			// organizer address matches the account's address.
			var isOrganizer = first.OrganizerAddress == null || first.OrganizerEmailEquals(emailAddress);
			var appointment = calendarAppointmentDialogService.GetAppointmentOfChoice(dataset, recurrenceId, recurrencePreference, RecurrenceChoiceDialogMode.Deleting, parentWindow, true);

			if (appointment != null)
			{
				deletedMode = appointment.RecurrenceType == EventRecurrenceType.Recurring ? RecurrenceMode.Series : RecurrenceMode.Occurrence;
				DeleteEventResponsePreference deleteResponsePreference = deletePreference;

				// A declined appointment always sends no response, so the overridden-occurrence
				// and meeting paths show no confirm-send dialog for it.
				if (appointment.EventStatus == ParticipationStatus.Declined)
				{
					deleteResponsePreference = DeleteEventResponsePreference.NoResponse;
				}
				// A chosen appointment that is not the dataset's root is an overridden occurrence
				// of a series, and only that occurrence is removed.
				if (dataset.HasRoot && appointment != dataset.Root)
				{
					result = TryRemoveOverridenOccurrence(parentWindow, account, dataset, appointment, recurrenceId, deleteResponsePreference, isOrganizer);
				}
				
				else if (appointment.Attendees.Any(x => !x.EmailEquals(emailAddress)))
				{
					// is event with invitees
					result = TryRemoveMeeting(parentWindow, account, dataset, appointment, folder.IsCurrentPrincipal, isOrganizer, deleteResponsePreference);
				}
				else
				{
					result = TryRemoveEvent(parentWindow, account, dataset, appointment, 
						emailAddress, askForConfirmation);
				}
			}

			return result;
		}

		/// <summary>
		/// Processes each unique event of the notification. processedData holds, per account, the
		/// event ids still eligible, so once a series is deleted, later entries with the same event
		/// id are skipped.
		/// </summary>
		public void RemoveAppointment(DeleteEventNotification notification, Window parentWindow)
		{
			// Groups all notification events by account; the indexer used below throws
			// KeyNotFoundException for an account that has no entry in Events.
			Dictionary<Account, List<EventNotificationData>> processedData = notification.Events
				.GroupBy(e => e.Account)
				.ToDictionary(g => g.Key, g => g.ToList());

			foreach (var eventData in notification.UniqueEvents)
			{
				var dataset = GetDataset(eventData);

				if (dataset == null || !dataset.Any())
				{
					continue;
				}
				var folder = GetFolder(eventData.Account, dataset.FolderId);

				if (folder == null || !folder.CanDeleteEvents())
				{
					continue;
				}

				// Skips an event whose id was removed from its account's list after its series was
				// deleted.
				if (!processedData[eventData.Account].Any(e => e.EventId == eventData.EventId))
				{
					continue;
				}

				notification.Result = TryRemoveAppointment(parentWindow, eventData.Account, 
					dataset, folder, eventData.RecurrenceId, notification.AskForConfirmation, notification.ResponseType, notification.RecurrencePreference, out var deletedMode);

				// Canceled stops the loop, leaving the remaining events untouched and Result set
				// to Canceled.
				if (notification.Result == DeleteEventResult.Canceled)
				{
					break;
				}
				// None means no appointment was chosen, so the whole operation ends here.
				if (deletedMode == RecurrenceMode.None)
				{
					return;
				}
				// Only a deleted series marks its event id as done; deleting a single occurrence,
				// or getting Ignore, leaves that id eligible for later entries.
				if (notification.Result == DeleteEventResult.Deleted && deletedMode == RecurrenceMode.Series)
				{
					processedData[eventData.Account].RemoveAll(e => e.EventId == eventData.EventId);
				}
			}
		}
	}
}

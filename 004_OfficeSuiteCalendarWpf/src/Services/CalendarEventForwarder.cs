using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Services
{
	/// <summary>
	/// Builds the compose-mail notification that forwards the events of a forward request, as
	/// Actions/ForwardEventAction does for its own notifications: either as an attached invitation
	/// or, where the account's settings ask for it, as a header reference to the original event.
	/// </summary>
	internal class CalendarEventForwarder : ManipulateEventService,
		ICalendarEventForwarder
	{
		private readonly IDatasetSerializer datasetSerializer;
		private readonly IEventPriorityService eventPriorityService;

		public CalendarEventForwarder(IApplication application, IAppointmentWindowFactoryService appointmentWindowFactoryService, IAppointmentDataEditorService appointmentDataEditorService, IAppointmentDataRemoverService appointmentDataRemoverService, ICalendarAppointmentDialogService calendarAppointmentDialogService,
			IDatasetSerializer datasetSerializer, IEventPriorityService eventPriorityService)
			: base(application, appointmentWindowFactoryService, appointmentDataEditorService, appointmentDataRemoverService, calendarAppointmentDialogService)
		{
			this.datasetSerializer = datasetSerializer;
			this.eventPriorityService = eventPriorityService;
		}

		/// <summary>
		/// The dataset to forward with the series root taken before a chosen occurrence narrows it;
		/// null when the event is gone or the choice dialog was cancelled.
		/// </summary>
		private ForwardDatasetInfo GetDatasetForwardInfo(EventNotificationData eventData, ForwardEventNotification notification, Window parent)
		{
			var dataset = GetDataset(eventData);
			ForwardDatasetInfo result = null;
			if (dataset != null && dataset.Any())
			{
				var root = calendarAppointmentDialogService.GetAppointmentOfChoice(
					dataset,
					eventData.RecurrenceId,
					notification.RecurrencePreference,
					RecurrenceChoiceDialogMode.Opening,
					parent,
					true);
				var originalRoot = dataset.Root;
				// A chosen occurrence or exception is forwarded alone rather than with the whole series.
				if (root != dataset.Root && root != null)
				{
					dataset = new EventDataset(new List<CalendarEvent> { root });
				}

				if (root != null)
				{
					result = new ForwardDatasetInfo(dataset, originalRoot);
				}
			}

			return result;
		}

		private CalendarPart GetCalendarPart(IEnumerable<EventDataset> datasets)
		{
			// One inline calendar part carries every dataset, and each is also attached separately.
			return new CalendarPart("REQUEST")
			{
				Charset = Encoding.UTF8,
				Content = datasetSerializer.Serialize(datasets),
				SkipAttachmentPart = true
			};
		}

		private IEnumerable<CalendarAttachment> GetAttachments(IEnumerable<EventDataset> datasets)
		{
			foreach (var dataset in datasets)
			{
				// The first event's summary names the file; without one it is "invitation.ics".
				var filename = dataset?.FirstOrDefault()?.Summary;
				if (string.IsNullOrEmpty(filename))
				{
					filename = "invitation";
				}

				yield return new CalendarAttachment
				{
					Charset = Encoding.UTF8,
					Content = datasetSerializer.Serialize(dataset),
					FileName = filename + ".ics"
				};
			}
		}

		public ShowComposeEmailWindowNotification CreateForwardComposeWindowNotification(ForwardEventNotification notification, Window parentWindow)
		{
			// Materialised so the choice dialogs run once for each event.
			var datasetsWithRootEvent = notification.Events
				.Select(eventData => GetDatasetForwardInfo(eventData, notification, parentWindow))
				.Where(info => info != null)
				.ToList();
			ShowComposeEmailWindowNotification result = null;
			var eventData = notification.Events.FirstOrDefault();
			if (eventData != null && datasetsWithRootEvent.Any())
			{
				var datasetInfo = datasetsWithRootEvent.First();
				var mainEvent = datasetInfo.Dataset.FirstOrDefault();
				// With several events the subject and body stay empty.
				var subject = datasetsWithRootEvent.Count == 1 ? mainEvent?.Summary : String.Empty;
				var body = datasetsWithRootEvent.Count == 1 ? mainEvent?.Description : String.Empty;

				result = new ShowComposeEmailWindowNotification
				{
					EmailData = new EmailData
					{
						Subject = "FW: " + subject,
						Body = body ?? string.Empty
					},
					SourceAccount = eventData.Account
				};

				var priority = mainEvent?.Priority ?? 0;
				if (eventPriorityService.IsHighPriority(priority))
				{
					result.EmailData.Importance = MailImportance.High;
				}
				else if (eventPriorityService.IsLowPriority(priority))
				{
					result.EmailData.Importance = MailImportance.Low;
				}

				if (application.GetAccount<ICalendarAccount>(eventData.Account)?.Settings.ForwardEventAddMailHeader ?? false)
				{
					// Id 0 marks an occurrence with no stored row of its own: the root's id is sent,
					// with the occurrence's recurrence id for a single edited occurrence.
					var id = mainEvent.Id;
					var recurrenceId = mainEvent.RecurrenceId;
					if (mainEvent.Id == 0)
					{
						id = datasetInfo.RootEvent.Id;
						if (recurrenceId != 0)
						{
							result.EmailData.AddHeader("X-OSM-ImipForward-NewOccurrence-RecurrenceId", recurrenceId.ToString());
						}
					}
					result.EmailData.AddHeader("X-OSM-ImipForward", id.ToString());
				}
				else
				{
					var datasets = datasetsWithRootEvent.Select(x => x.Dataset).ToList();
					result.EmailData.AddPart(GetCalendarPart(datasets));

					foreach (var attachment in GetAttachments(datasets))
					{
						result.EmailData.AddPart(attachment);
					}
				}
			}
			return result;
		}

		private record ForwardDatasetInfo(EventDataset Dataset, CalendarEvent RootEvent);
	}
}

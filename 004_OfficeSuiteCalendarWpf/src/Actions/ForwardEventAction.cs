/*
 * Builds a compose-email notification that forwards one or more calendar events. For each selected
 * event it loads the event's dataset and shows the recurrence choice dialog. It keeps the chosen
 * series or single occurrence together with the series root that was originally loaded. The first
 * forwarded event supplies the subject, body, importance and sending account, and subject and body
 * stay empty when several events are forwarded. Depending on the account's forward setting, the
 * mail either carries headers that reference the event by id, or an inline calendar part plus one
 * .ics attachment per dataset.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Core.Extensions;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Extensions;
using OfficeSuite.Calendar.Storage.Factories.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public class ForwardEventAction : ManipulateEventAction<ForwardEventNotification, ShowComposeEmailWindowNotification>
    {
        public IDatasetSerializer DatasetSerializer { get; set; }
        public IEventPriorityService EventPriorityService { get; set; }
        public ICalendarApplication CalendarApplication { get; set; }

        /// <summary>
        /// Returns null when no dataset is found, when it is empty, or when the choice dialog
        /// returns no event; the caller skips those events.
        /// </summary>
        private ForwardDatasetInfo GetDatasetForwardInfo(ManipulateEventData eventData, ManipulateEventNotification notification, Window parent)
        {
            var dataset = GetDataset(eventData);
            ForwardDatasetInfo result = null;
            if (dataset != null && dataset.Any())
            {
                // Converts the event's local exception date into the dataset's recurrence id, so
                // the dialog knows which occurrence was selected.
                var exceptionId = dataset.GetRecurrenceIdFromLocalDateTime(eventData.ExceptionDate);
                var root = CalendarAppointmentDialogService.GetAppointmentOfChoice(
                    dataset,
                    exceptionId,
                    notification.RecurrencePreference,
                    RecurrenceChoiceDialogMode.Opening,
                    parent);
                // Captured before the dataset may be replaced below, so the header path can still
                // reach the series root's id when the chosen occurrence has id 0.
                var originalRoot = dataset.Root;
                // Keep only the root or instance if user chose not to use recurrence
                if (root != dataset.Root && root != null)
                {
                    // When the chosen event is not the root, the dataset is narrowed to that one
                    // event, so serialization, subject and body use only it.
                    dataset = new EventDataset(new List<CalendarEvent> { root });
                }
                if (root != null)
                {
                    result = new ForwardDatasetInfo(dataset, originalRoot);
                }
            }

            return result;
        }

        /// <summary>
        /// Evaluated lazily, so the choice dialogs appear only when the caller enumerates, one per
        /// event in order; events that yield no info are dropped.
        /// </summary>
        private IEnumerable<ForwardDatasetInfo> GetDatasetInfos(
            ManipulateEventNotification notification,
            Window parent)
        {
            foreach (var eventData in notification.Events)
            {
                var eventDatasetInfo = GetDatasetForwardInfo(eventData, notification, parent);
                if (eventDatasetInfo != null)
                {
                    yield return eventDatasetInfo;
                }
            }
        }

        private CalendarPart GetCalendarPart(IEnumerable<EventDataset> datasets)
        {
            var attachment = new CalendarPart("REQUEST");
            attachment.Charset = Encoding.UTF8;
            // All datasets are serialized together into this single part, whereas GetAttachments
            // serializes each dataset on its own.
            attachment.Content = DatasetSerializer.Serialize(datasets);
            attachment.SkipAttachmentPart = true;

            return attachment;
        }

        private IEnumerable<CalendarAttachment> GetAttachments(IEnumerable<EventDataset> datasets)
        {
            foreach (var dataset in datasets)
            {
                var stream = DatasetSerializer.Serialize(dataset);
                // Names the file after the first event's summary; a null dataset, no events or an
                // empty summary falls back, giving "invitation.ics".
                var filename = dataset?.FirstOrDefault()?.Summary;
                if (string.IsNullOrEmpty(filename))
                {
                    filename = "invitation";
                }

                yield return new CalendarAttachment
                {
                    Charset = Encoding.UTF8,
                    Content = stream,
                    FileName = filename + ".ics"
                };
            }
        }

        protected override ShowComposeEmailWindowNotification ProcessEventNotifications(ForwardEventNotification notification, Window parentWindow)
        {
            // ToList runs every choice dialog once, up front, so Count and the later Select work
            // on a fixed list.
            var datasetsWithRootEvent = GetDatasetInfos(notification, parentWindow).ToList();
            ShowComposeEmailWindowNotification result = null;
            var eventData = notification.Events.FirstOrDefault();
            if (eventData != null && datasetsWithRootEvent != null && datasetsWithRootEvent.Any())
            {
                var datasetInfo = datasetsWithRootEvent.FirstOrDefault();
                var mainEvent = datasetInfo.Dataset.FirstOrDefault();
                // With two forwarded events the subject becomes just "FW: " and the body is empty;
                // with one it is "FW: " plus that event's summary.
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

                // A missing event counts as priority 0; if the service calls it neither high nor
                // low, Importance is left at its default.
                var priority = mainEvent?.Priority ?? 0;
                if (EventPriorityService.IsHighPriority(priority))
                {
                    result.EmailData.Importance = MailImportance.High;
                }
                else if (EventPriorityService.IsLowPriority(priority))
                {
                    result.EmailData.Importance = MailImportance.Low;
                }

                // check if user selected forward as "mail header reference" in settings
                if (CalendarApplication.GetAccount<ICalendarAccount>(eventData.Account)?.Settings.ForwardEventAddMailHeader ?? false)
                {
                    var id = mainEvent.Id;
                    var recurrenceId = mainEvent.RecurrenceId;
                    // An id of 0 is handled as an occurrence of a series, so the root's id is sent
                    // instead; a nonzero RecurrenceId is also sent in its own header.
                    if (mainEvent.Id == 0)
                    {
                        // forwarding a reccurrence - get root event informations
                        id = datasetInfo.RootEvent.Id;
                        if (recurrenceId != 0)
                        {
                            // X-OSM-ImipForward-NewOccurrence-RecurrenceId is used in case of
                            // forwading an only-one-occurrence-edited reccurent event
                            result.EmailData.AddHeader("X-OSM-ImipForward-NewOccurrence-RecurrenceId", recurrenceId.ToString());
                        }
                    }
                    // Always added on the header path, carrying either the event's own id or the
                    // root's id.
                    result.EmailData.AddHeader("X-OSM-ImipForward", id.ToString());
                }
                else
                {
                    // Without the header setting, the event data itself travels in the mail as an
                    // inline part and as separate attachments.
                    var datasets = datasetsWithRootEvent.Select(x => x.Dataset).ToList();
                    var calendarPart = GetCalendarPart(datasets);
                    result.EmailData.AddPart(calendarPart);

                    foreach (var attachment in GetAttachments(datasets))
                    {
                        result.EmailData.AddPart(attachment);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Pairs the possibly narrowed dataset with the root of the full dataset as it was loaded.
        /// </summary>
        private record ForwardDatasetInfo(EventDataset Dataset, CalendarEvent RootEvent);
    }
}

/*
 * Opens an editor window for each unique event in an edit notification, after working out which
 * recurrence id the editor should start from. For a series root with a set exception date, that id
 * is the date's ticks: used as is for all-day events, and converted from local time to UTC
 * otherwise. In other cases the dataset is searched for an event whose recurrence id equals the
 * date in local ticks, then in UTC ticks. If neither matches, the first event is used.
 */
using System.Linq;
using System.Windows;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.Framework.Helpers;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Storage.Data;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public class EditEventAction : ManipulateEventAction<EditEventNotification, object>
    {
        protected override object ProcessEventNotifications(EditEventNotification notification, Window parentWindow)
        {
            foreach (var eventData in notification.UniqueEvents)
            {
                EventDataset dataset = this.GetDataset(eventData);
                // Null or empty datasets are skipped, so no window opens for them.
                if (dataset != null && dataset.Any())
                {
                    long exceptionDateTicks = 0;
                    if (dataset.Root?.RecurrenceType == EventRecurrenceType.Series && eventData.ExceptionDate != default(System.DateTime))
                    {
                        exceptionDateTicks = dataset.Root.IsAllDay ? eventData.ExceptionDate.Ticks : eventData.ExceptionDate.FromLocalToUtcTimeZone().Ticks;
                    }
                    else
                    {
                        CalendarEvent item = dataset
                            .Where(d => d.RecurrenceId == eventData.ExceptionDate.Ticks)
                            .FirstOrDefault();
                        if (item == null)
                        {
                            item = dataset
                                .Where(d => d.RecurrenceId == eventData.ExceptionDate.FromLocalToUtcTimeZone().Ticks)
                                .FirstOrDefault();
                            // The dataset is non-empty here, so this fallback always yields an
                            // item and RecurrenceId below can be read.
                            item = item ?? dataset.FirstOrDefault();
                        }
                        exceptionDateTicks = item.RecurrenceId;
                    }
                    // The window is built from identifiers rather than the loaded dataset,
                    // together with the chosen recurrence id and the notification's recurrence
                    // preference.
                    var window = this.AppointmentWindowFactoryService.CreateEditorWindow(eventData.Account, dataset.ComponentIdentifier, dataset.FolderId, exceptionDateTicks, notification.RecurrencePreference, parentWindow);

                    if (window != null)
                    {
                        window.Show(false);
                    }
                }
            }

            return null;
        }
    }
}

/*
 * Opens one editor window per unique event in an edit notification. Each event's dataset comes
 * from the inherited GetDataset. Events whose dataset is null or empty are skipped, and the others
 * get an editor window keyed by account, component identifier, folder and a chosen recurrence id.
 */
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class CalendarEventEditor : ManipulateEventService, ICalendarEventEditor
    {
        public CalendarEventEditor(
            IApplication application,
            IAppointmentWindowFactoryService appointmentWindowFactoryService,
            IAppointmentDataEditorService appointmentDataEditorService,
            IAppointmentDataRemoverService appointmentDataRemoverService,
            ICalendarAppointmentDialogService calendarAppointmentDialogService)
            : base(application, appointmentWindowFactoryService, appointmentDataEditorService, appointmentDataRemoverService, calendarAppointmentDialogService)
        {
        }

        public void ShowEditorWindow(EditEventNotification notification, Window parentWindow)
        {
            foreach (var eventData in notification.UniqueEvents)
            {
                var dataset = GetDataset(eventData);

                if ((dataset is not null) && dataset.Any())
                {
                    long recurrenceId = 0;
                    // A recurring root with a nonzero occurrence id opens that occurrence
                    // directly. For example, RecurrenceId 42 on a recurring series passes 42
                    // without checking that the dataset holds it.
                    if (dataset.Root?.RecurrenceType == OfficeSuite.Calendar.Domain.EventRecurrenceType.Recurring
                        && eventData.RecurrenceId != 0)
                    {
                        recurrenceId = eventData.RecurrenceId;
                    }
                    else
                    {
                        // Otherwise the code looks for the item with a matching recurrence id and
                        // falls back to the first item. A recurring event clicked with
                        // RecurrenceId 0 opens the item with id 0, or the first one. Because the
                        // dataset is non-empty, the fallback yields an item.
                        var evt = dataset.Where(d => d.RecurrenceId == eventData.RecurrenceId).FirstOrDefault()
                            ?? dataset.Where(d => d.RecurrenceId == eventData.RecurrenceId).FirstOrDefault()
                            ?? dataset.FirstOrDefault();
                        recurrenceId = evt.RecurrenceId;
                    }

                    // RecurrencePreference from the notification is forwarded for every event in
                    // the loop. A null window is not shown.
                    var window = appointmentWindowFactoryService.CreateEditorWindow(eventData.Account, dataset.ComponentIdentifier, dataset.FolderId, recurrenceId, notification.RecurrencePreference, parentWindow);
                    window?.Show(false);
                }
            }
        }
    }
}

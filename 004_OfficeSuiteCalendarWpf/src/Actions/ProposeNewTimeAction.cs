/*
 * Opens a modal propose-new-time window for each unique selected event whose dataset is found and
 * not empty. Each window is owned by the parent window, and after it closes the view model's
 * result is copied onto the notification. With several events, each window overwrites the earlier
 * result, so the last one wins. The method always returns null.
 */
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using Telerik.Windows.Controls;
using System.Linq;
using System.Windows;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    public class ProposeNewTimeAction : ManipulateEventAction<ProposeNewTimeNotification, object>
    {
        protected override object ProcessEventNotifications(ProposeNewTimeNotification notification, Window parentWindow)
        {
            foreach (var eventData in notification.UniqueEvents)
            {
                EventDataset dataset = GetDataset(eventData);
                if (dataset != null && dataset.Any())
                {
                    // Keeps 0 for the Master preference, so the window works on the whole series;
                    // otherwise the local exception date is converted into a recurrence id.
                    long exceptionId = 0;
                    if (notification.RecurrencePreference != RecurrencePreference.Master)
                    {
                        exceptionId = dataset.GetRecurrenceIdFromLocalDateTime(eventData.ExceptionDate);
                    }

                    var window =
                        AppointmentWindowFactoryService
                        .CreateProposeWindow(
                            eventData.Account,
                            dataset,
                            exceptionId,
                            notification.RecurrencePreference,
                            parentWindow);
                    if (window != null)
                    {
                        window.Owner = parentWindow;
                        window.ShowDialog();

                        // The result is copied only when the window's DataContext is this view
                        // model type; otherwise the notification keeps its previous result.
                        if (window.DataContext is AppointmentProposeNewTimeViewModel viewModel)
                        {
                            notification.Result = viewModel.ProposeNewTimeResult;
                        }
                    }
                }
            }

            return null;
        }
    }
}

/*
 * For each distinct event in a propose-new-time notification, this code loads its dataset through
 * the base service and opens a modal propose window owned by the caller's window. After the window
 * closes, it copies the view model's result back onto the notification. Events with a null or
 * empty dataset are skipped, and with several events the notification keeps only the last window's
 * result.
 */
using System.Linq;
using System.Windows;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Calendar.Wpf.Services
{
	internal class CalendarEventNewTimeProposer : ManipulateEventService,
		ICalendarEventNewTimeProposer
	{
		public CalendarEventNewTimeProposer(IApplication application, IAppointmentWindowFactoryService appointmentWindowFactoryService, IAppointmentDataEditorService appointmentDataEditorService, IAppointmentDataRemoverService appointmentDataRemoverService, ICalendarAppointmentDialogService calendarAppointmentDialogService) : base(application, appointmentWindowFactoryService, appointmentDataEditorService, appointmentDataRemoverService, calendarAppointmentDialogService)
		{
		}

		public void ShowProposeWindow(ProposeNewTimeNotification notification, Window parentWindow)
		{
			foreach (var eventData in notification.UniqueEvents)
			{
				var dataset = GetDataset(eventData);
				
				if (dataset == null || !dataset.Any())
				{
					continue;
				}
				
				// This stays zero when the preference is Recurrence; for any other preference the
				// event's own recurrence id is passed to the window factory.
				long recurrenceId = 0;

				if (notification.RecurrencePreference != RecurrencePreference.Recurrence)
				{
					recurrenceId = eventData.RecurrenceId;
				}
				
				var proposeWindow = appointmentWindowFactoryService.CreateProposeWindow(eventData.Account, dataset, recurrenceId, notification.RecurrencePreference, parentWindow);

				if (proposeWindow != null)
				{
					proposeWindow.Owner = parentWindow;
					// ShowDialog blocks until the window closes, so the result read below is
					// final.
					proposeWindow.ShowDialog();

					// If the DataContext is not this view model, Result keeps whatever value it
					// already had.
					if (proposeWindow.DataContext is AppointmentProposeNewTimeViewModel viewModel)
					{
						notification.Result = viewModel.ProposeNewTimeResult;
					}
				}
			}
		}
	}
}

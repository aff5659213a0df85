/*
 * Opens an appointment-creation window when an interaction request carries a create-event
 * notification that has an account. Invoke unwraps the request context and finds the window
 * hosting the element the trigger is attached to, to use as the parent. It then asks the factory
 * service to build a creator window from the notification's dates, account, folder, attendee,
 * online-meeting and all-day flags, and shows it. AppointmentWindowFactoryService is a settable
 * property and must be assigned before the action fires.
 */
using System.Windows;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;

namespace OfficeSuite.Calendar.Wpf.Actions
{
	public class CreateEventAction : Microsoft.Xaml.Behaviors.TriggerAction<FrameworkElement>
	{
		public ILogger Logger { get; set; }
		public IAppointmentWindowFactoryService AppointmentWindowFactoryService { get; set; }

		/// <summary>
		/// If the parameter type, the context type or the account does not match, the call returns
		/// without opening anything.
		/// </summary>
		protected override void Invoke(object parameter)
		{
			var eventArgs = parameter as InteractionRequestedEventArgs<object>;
			if (eventArgs != null)
			{
				var notification = eventArgs.Context as CreateEventNotification;
				if (notification != null)
				{
					if (notification.Account != null)
					{
						// Window.GetWindow walks up from AssociatedObject to its hosting window,
						// which is handed to the factory as the parent.
						Window parent = Window.GetWindow(this.AssociatedObject);

						AppointmentCreatorWindow view = null;
						if (notification.Account != null)
						{
							// StartDate and EndDate are read through Value, so the notification
							// must carry both.
							view = this.AppointmentWindowFactoryService.CreateCreatorWindow(parent, notification.StartDate.Value, notification.EndDate.Value, notification.Account, notification.FolderId,
							notification.HasAttendees, notification.IsOnlineMeeting, notification.Attendees, notification.IsAllDay);
						}
						else
						{
							view = this.AppointmentWindowFactoryService.CreateCreatorWindow(parent, notification.StartDate.Value, notification.EndDate.Value,
								notification.HasAttendees, notification.IsOnlineMeeting, notification.Attendees, notification.IsAllDay);
						}
						if (view != null)
						{
							view.Show(false);
						}
					}
				}
			}
		}
	}
}

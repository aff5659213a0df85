using System.Windows;
using OfficeSuite.Calendar.Wpf.Analytics;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	/// <summary>
	/// Base for the availability windows (the scheduling assistant and the new-time proposal): they
	/// report their use through the free/busy analytics service that they are given.
	/// </summary>
	public class SchedulingAssistantWindowBase : Window
	{
		protected SchedulingAssistantWindowBase(IFreeBusyAnalyticsService analytics)
		{
			Analytics = analytics;
			// The assistant's request to edit the recurrence opens the recurrence window over this one.
			DataContextChanged += (sender, args) =>
			{
				if (args.NewValue is AppointmentSchedulingAssistantViewModel viewModel)
				{
					// The window closes once the view model has committed its changes; why they cannot be
					// committed shows in a message box over it.
					viewModel.CloseWindowEvent += (s, e) => Close();
					var notificationAction = new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OK };
					notificationAction.Attach(this);
					new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = viewModel.NotificationDialogInteraction }.Actions.Add(notificationAction);
					viewModel.ShowRecurrence.Raised += (s, e) =>
					{
						var miniWindows = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppointmentMiniWindowsFactoryService>();
						miniWindows.SetParentWindow(this);
						miniWindows.ShowRecurrenceWindow((RecurrenceWindowViewModel)e.Context);
						e.Callback(null);
					};
				}
			};
		}

		protected IFreeBusyAnalyticsService Analytics { get; }

		/// <summary>
		/// Cancel closes the window without committing.
		/// </summary>
		protected void CancelButtonOnClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}

/*
 * Scheduling-assistant window for proposing a new time; the parameterless constructor, used by
 * XAML, takes the free/busy analytics service from the service locator.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Wpf.Analytics;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	public partial class ProposeNewTimeWindow : SchedulingAssistantWindowBase
	{
		public ProposeNewTimeWindow()
			: this(ServiceLocator.Current.GetInstance<IFreeBusyAnalyticsService>())
		{ }

		public ProposeNewTimeWindow(IFreeBusyAnalyticsService analytics)
			: base(analytics)
		{
			InitializeComponent();
		}
	}
}

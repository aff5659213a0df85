/*
 * Scheduling-assistant window; the parameterless constructor, used when XAML creates it, takes the
 * free/busy analytics service from the service locator and passes it to the base.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Wpf.Analytics;

namespace OfficeSuite.Calendar.Wpf.Windows.Appointments
{
	public partial class SchedulingAssistantWindow : SchedulingAssistantWindowBase
	{
		public SchedulingAssistantWindow()
			: this(ServiceLocator.Current.GetInstance<IFreeBusyAnalyticsService>())
		{ }

		public SchedulingAssistantWindow(IFreeBusyAnalyticsService analytics)
			: base(analytics)
		{
			InitializeComponent();
		}
	}
}

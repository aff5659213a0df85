using System.Windows;
using OfficeSuite.Calendar.Wpf.Analytics;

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
		}

		protected IFreeBusyAnalyticsService Analytics { get; }
	}
}

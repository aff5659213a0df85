/*
 * Control for day-of-week labels, kept out of keyboard focus.
 */
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class DayOfWeekLabelContainer : Control
	{
		public DayOfWeekLabelContainer()
		{
			Focusable = false;
		}
	}
}

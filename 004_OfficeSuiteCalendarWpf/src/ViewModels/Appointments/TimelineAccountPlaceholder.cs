/*
 * Simple ITimelineAccount with freely settable name, email and display name that never reports
 * validation errors.
 */
using OfficeSuite.Calendar.Controls.Timeline;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
	public class TimelineAccountPlaceholder : ITimelineAccount
	{
		public string Name { get; set; }
		public string Email { get; set; }
		public bool HasErrors => false;
		public string DisplayName { get; set; }
	}
}

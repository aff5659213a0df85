/*
 * Immutable wrapper that carries a single schedule occurrence, set once through the constructor.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
	using Telerik.Windows.Controls.ScheduleView;
using OfficeSuite.Organizer.Common;

	public class FocusedAppointment
	{
		public FocusedAppointment(IOccurrence occurrence)
		{
			Occurrence = occurrence;
		}

		public IOccurrence Occurrence { get; }
	}
}

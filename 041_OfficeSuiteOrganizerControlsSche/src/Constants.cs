/*
 * Shared layout measurements for occurrence segments, plus the number of days in a week.
 */
namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class Constants
	{
		public const double OccurrenceSegmentArrangerSlotsTopMargin = 30;
		public const double OccurrenceSegmentEndMargin = 10;
		public const double OccurrenceSegmentEndDoesNotContainMargin = 1;
		public const double AppointmentSegmentMinHeight = 22;
		public const int DaysPerWeek = 7;
	}
}

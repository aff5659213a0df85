/*
 * Holds one calendar occurrence as a start Period, a duration and optional start and end zone IDs.
 * The end is derived as Start plus Duration, and having no zones at all marks it as all-day.
 */
using System;
using GalreRex.Calendar.RecurrenceCalculations.Recurrences;

namespace GalreRex.Calendar.RecurrenceCalculations
{
	public class Occurrence : IOccurrence
	{
		public Period Start { get; set; } = new Period(1, 1, 1);

		public long RecurrenceId { get; set; }

		public string StartTimeZone { get; set; }

		public string EndTimeZone { get; set; }

		public TimeSpan Duration { get; set; }

		public Period End => Start.With(Duration);

		public bool IsAllDay => StartTimeZone == null && EndTimeZone == null;
	}
}

/*
 * Hourly recurrence. Each interval starts at the period's own ticks and lasts Interval
 * hour-lengths, and periods step by Interval hours. A cycle holds a single interval, so
 * GetOccurrences shifts that one interval by IntervalTicks per cycle.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class HourlyRecurrence : Recurrence
	{
		protected readonly DateService dateService;

		public HourlyRecurrence() : this(new DateService())
		{
		}

		internal HourlyRecurrence(DateService dateService)
		{
			this.dateService = dateService;
		}

		protected override long RecurringIntervalLength => CalendarConstants.HourInTicks;

		public override int MaximumRecurringIntervals => 1;

		public override long IntervalTicks => RecurringIntervalLength * Interval;

		protected override RecurringInterval GetRecurringInterval(Period period)
		{
			return new RecurringInterval
			{
				Start = period.Ticks,
				Length = IntervalTicks
			};
		}

		protected override Period GetClosestPeriod(Period start)
		{
			return new Period(start);
		}

		protected override void MoveToNextInterval(Period period)
		{
			period.AddHours(Interval);
		}

		/// <summary>
		/// Counts whole hours from start to from after dropping minutes and seconds, then rounds
		/// down to a multiple of Interval. For example, start 08:30, from 13:10, Interval 2: 5
		/// hours, remainder 1, so start moves to 12:30 and the count drops by 2. The caller then
		/// steps on if 12:30 plus Duration ends before 13:10.
		/// </summary>
		public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
		{
			var nearestOccurrence = new Period(start);
			maxOccurrencesCount = OccurrencesCount;
			var diff = (long)(new Period(from.Year, from.Month, from.Day, from.Hour, 0, 0)
				- new Period(start.Year, start.Month, start.Day, start.Hour, 0, 0)).TotalHours;
			var diffIntervals = diff % Interval;
			nearestOccurrence.AddHours(diff - diffIntervals);
			maxOccurrencesCount -= diff / Interval;
			return nearestOccurrence;
		}
	}
}

/*
 * Minutely recurrence. Each interval starts at the period's own ticks and lasts Interval
 * minute-lengths, and periods step by Interval minutes. A cycle holds a single interval, so
 * GetOccurrences shifts that one interval by IntervalTicks per cycle.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class MinutelyRecurrence : Recurrence
	{
		protected readonly DateService dateService;

		public MinutelyRecurrence() : this(new DateService())
		{
		}

		internal MinutelyRecurrence(DateService dateService)
		{
			this.dateService = dateService;
		}

		protected override long RecurringIntervalLength => CalendarConstants.MinuteInTicks;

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
			period.AddMinutes(Interval);
		}

		/// <summary>
		/// Counts whole minutes from start to from after dropping seconds, then rounds down to a
		/// multiple of Interval while keeping start's seconds. For example, start 10:05:40, from
		/// 10:17:00, Interval 5: 12 minutes, remainder 2, so it moves to 10:15:40 and the count
		/// drops by 2.
		/// </summary>
		public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
		{
			var nearestOccurrence = new Period(start);
			maxOccurrencesCount = OccurrencesCount;
			var diff = (long)(new Period(from.Year, from.Month, from.Day, from.Hour, from.Minute, 0)
				- new Period(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0)).TotalMinutes;
			var diffIntervals = diff % Interval;
			nearestOccurrence.AddMinutes(diff - diffIntervals);
			maxOccurrencesCount -= diff / Interval;
			return nearestOccurrence;
		}
	}
}

/*
 * Daily recurrence. Each recurring interval starts at the period's own ticks and spans Interval
 * times RecurringIntervalLength. Periods step by Interval days. One interval makes a whole cycle,
 * so GetOccurrences repeats that single interval every IntervalTicks.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class DailyRecurrence : Recurrence
	{
		protected readonly DateService dateService;

		public DailyRecurrence() : this(new DateService())
		{
		}

		internal DailyRecurrence(DateService dateService)
		{
			this.dateService = dateService;
		}

		protected override long RecurringIntervalLength => 864000000000L;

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
			period.AddDays(Interval);
		}

		/// <summary>
		/// Jumps from start to the last Interval-aligned day on or before from's date, keeping
		/// start's time of day, and lowers the count by the skipped occurrences. For example, start
		/// 1 March, from 11 March, Interval 3: 10 days, remainder 1, so it moves 9 days to 10 March
		/// and the count drops by 3.
		/// </summary>
		public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
		{
			var nearestOccurrence = new Period(start);

			maxOccurrencesCount = OccurrencesCount;
			var fromStartDiff = (long)(from.Date - start.Date).TotalDays;
			var intervalDiff = fromStartDiff % Interval;
			
			nearestOccurrence.AddDays(fromStartDiff - intervalDiff);
			maxOccurrencesCount -= fromStartDiff / Interval;
			return nearestOccurrence;
		}
	}
}

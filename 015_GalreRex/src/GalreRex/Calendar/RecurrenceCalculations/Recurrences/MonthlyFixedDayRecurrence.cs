/*
 * Monthly recurrence on a fixed day of the month. Each interval starts on GetRealDay of the
 * period's month at the period's time, and periods step by Interval months. One cycle covers the
 * months needed for the pattern to repeat over whole 400-year blocks.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class MonthlyFixedDayRecurrence : FixedDayRecurrence
	{
		public override int MaximumRecurringIntervals => CalendarConstants.MonthlyIntervalsIn400Years;

		/// <summary>
		/// LCM(MonthlyIntervalsIn400Years, Interval) months span that many 400-year blocks of
		/// YearIn400YearsInTicks each. With Interval 1 the cycle is exactly one block.
		/// </summary>
		public override long IntervalTicks
			=> MathUtils.LeastCommonMultiple(MaximumRecurringIntervals, Interval)
			/ MaximumRecurringIntervals * CalendarConstants.YearIn400YearsInTicks;

		protected override RecurringInterval GetRecurringInterval(Period period)
		{
			return new RecurringInterval
			{
				Start = new Period(period.Year, period.Month, GetRealDay(period),
					period.Hour, period.Minute, period.Second).Ticks,
				Length = IntervalTicks
			};
		}

		protected override void MoveToNextInterval(Period period)
		{
			period.AddMonths(Interval);
		}

		/// <summary>
		/// Jumps to the last Interval-aligned month on or before from's month, then resets the day
		/// to 1 so that GetClosestPeriod and GetRealDay pick the real day. For example, start
		/// January, from August, Interval 3: 7 months, remainder 1, so it lands on 1 July and the
		/// count drops by 2.
		/// </summary>
		public override Period GetNearestOccurrenceStartDate(Period start, Period from, out long maxOccurrencesCount)
		{
			var nearestOccurrence = new Period(start);
			maxOccurrencesCount = OccurrencesCount;
			var diff = from.Month - start.Month + 12 * (from.Year - start.Year);
			var diffIntervals = diff % Interval;
			nearestOccurrence.AddMonths(diff - diffIntervals);
			nearestOccurrence.AddDays(1 - nearestOccurrence.Day);
			maxOccurrencesCount -= diff / Interval;
			return nearestOccurrence;
		}
	}
}

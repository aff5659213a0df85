/*
 * Monthly recurrence placed by a day offset received from its WeekDayRecurrence base. The offset
 * becomes a start on day 1 + offset of the period's month. Periods step by Interval months, with
 * the same 400-year cycle length as the fixed-day monthly rule.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class MonthlyWeekDayRecurrence : WeekDayRecurrence
	{
		public override int MaximumRecurringIntervals => CalendarConstants.MonthlyIntervalsIn400Years;

		protected override void MoveToNextInterval(Period period)
		{
			period.AddMonths(Interval);
		}

		public override long IntervalTicks => MathUtils.LeastCommonMultiple(MaximumRecurringIntervals, Interval)
			/ MaximumRecurringIntervals * CalendarConstants.YearIn400YearsInTicks;

		/// <summary>
		/// Offset 0 is the 1st; for example, offset 9 gives the 10th at the period's hour, minute
		/// and second.
		/// </summary>
		protected override RecurringInterval CreateRecurringInterval(Period period, int dayOffset)
		{
			return new RecurringInterval
			{
				Start = new Period(period.Year, period.Month, 1 + dayOffset, period.Hour, period.Minute, period.Second).Ticks,
				Length = IntervalTicks
			};
		}

		/// <summary>
		/// Uses the same month jump as the fixed-day rule. For example, start March 2020, from
		/// February 2021, Interval 4: diff 11, remainder 3, so it lands on 1 November 2020 and the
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

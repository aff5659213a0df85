/*
 * Base for recurrences tied to a day of the month. The requested Day is clamped to the month's
 * length and then shifted by a one-day calibration when the start's UTC day differs from its zoned
 * day.
 */
namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public abstract class FixedDayRecurrence : Recurrence
	{
		private int timeZoneCalibration;

		public int Day { get; set; }

		protected override long RecurringIntervalLength => CalendarConstants.YearIn400YearsInTicks;


		/// <summary>
		/// The calibration is -1 when the zoned start is later and falls on another day, +1 when it
		/// is earlier, and 0 otherwise. For example, 23:00 UTC on the 14th seen as 01:00 on the
		/// 15th gives -1.
		/// </summary>
		protected override void InitializeTimeZoneProperties(Period zonedStart)
		{
			if (Start.Day != zonedStart.Day)
			{
				timeZoneCalibration = Start < zonedStart ? -1 : 1;
				return;
			}

			timeZoneCalibration = 0;
		}

		/// <summary>
		/// For example, Day 31 in a 30-day month becomes 30 before the calibration is added.
		/// </summary>
		protected int GetRealDay(Period period)
		{
			var day = Day;
			var monthDays = Period.DaysInMonth(period.Year, GetPeriodMonth(period));
			if (Day > monthDays)
			{
				day = monthDays;
			}

			return day + timeZoneCalibration;
		}

		/// <summary>
		/// Moves one interval ahead when start is already past the target day. With the base
		/// GetPeriodMonth the month test is always false. The result keeps start's day, and
		/// GetRealDay fixes the day when the interval is built.
		/// </summary>
		protected override Period GetClosestPeriod(Period start)
		{
			var test = new Period(start);
			if (start.Month > GetPeriodMonth(test) || start.Month == GetPeriodMonth(test) && start.Day > GetRealDay(test))
			{
				MoveToNextInterval(test);
			}
			return test;
		}

		protected virtual int GetPeriodMonth(Period period)
		{
			return period.Month;
		}
	}
}

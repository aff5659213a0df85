/*
 * Mutable calendar date-time stored as Year-to-Millisecond fields plus a Ticks count, which the
 * Add methods keep in step. Small forward steps update a field arithmetically and carry into the
 * next larger unit. Negative or large steps, and the ticks constructor, rebuild every field from
 * ticks through SetDataFromTicks using the 400-year tables in CalendarConstants. Comparisons,
 * equality and subtraction go by Ticks alone. Every Add method changes the instance in place,
 * which is why the recurrence classes copy a Period before moving it.
 */
using System;

namespace GalreRex.Calendar.RecurrenceCalculations.Recurrences
{
	public class Period : IEquatable<Period>, IEquatable<DateTime>, IComparable<Period>
	{
		/// <summary>
		/// These defaults of 1/1/1, with Ticks at zero, are the base that the field constructors
		/// add onto.
		/// </summary>
		public int Year { get; private set; } = 1;
		public int Month { get; private set; } = 1;
		public int Day { get; private set; } = 1;
		public Period(DateTime startDate)
		{
			Year = startDate.Year;
			Month = startDate.Month;
			Day = startDate.Day;
			Hour = startDate.Hour;
			Minute = startDate.Minute;
			Second = startDate.Second;
			Millisecond = startDate.Millisecond;

			Ticks = startDate.Ticks;
		}

		/// <summary>
		/// Builds the date by adding offsets to 1/1/1 so that Ticks accumulates through the Add
		/// methods. A day beyond the month's length rolls forward; for example, (2023, 2, 30) lands
		/// on 2 March.
		/// </summary>
		public Period(int year, int month, int day)
		{
			AddYears(year - 1);
			AddMonths(month - 1);
			AddDays(day - 1);
		}

		/// <summary>
		/// Hour, minute and second are added as counts, so a value past its unit carries over; for
		/// example, minute 75 becomes one extra hour and minute 15.
		/// </summary>
		public Period(int year, int month, int day, int hour, int minute, int second)
		{
			AddYears(year - 1);
			AddMonths(month - 1);
			AddDays(day - 1);
			AddHours(hour);
			AddMinutes(minute);
			AddSeconds(second);
		}

		public Period(int year, int month, int day, int hour, int minute, int second, int millisecond)
		{
			AddYears(year - 1);
			AddMonths(month - 1);
			AddDays(day - 1);
			AddHours(hour);
			AddMinutes(minute);
			AddSeconds(second);
			AddMilliseconds(millisecond);
		}

		public Period(long ticks)
		{
			SetDataFromTicks(ticks);
		}

		/// <summary>
		/// Copy constructor, used wherever a period is moved without touching the original.
		/// </summary>
		public Period(Period period)
		{
			Year = period.Year;
			Month = period.Month;
			Day = period.Day;
			Hour = period.Hour;
			Minute = period.Minute;
			Second = period.Second;
			Millisecond = period.Millisecond;

			Ticks = period.Ticks;
		}

		/// <summary>
		/// Midnight of the same day, rebuilt through the field constructor; DailyRecurrence uses it
		/// for whole-day differences.
		/// </summary>
		public Period Date => new Period(Year, Month, Day);

		/// <summary>
		/// Fills every field from an absolute tick count. It takes whole 400-year cycles first,
		/// then the year within the cycle from NewYearTicks, then the month from the cumulative day
		/// table for that year's length, then the rest by successive division down to milliseconds.
		/// </summary>
		private void SetDataFromTicks(long ticks)
		{
			Ticks = ticks;
			var fourHundreds = (int)(ticks / CalendarConstants.YearIn400YearsInTicks);
			var leftoverTicks = ticks % CalendarConstants.YearIn400YearsInTicks;

			var toNewYear = 0;
			// find year in year diaposon
			for (toNewYear = 0; toNewYear < 401; ++toNewYear)
			{
				// The loop stops at the first new-year boundary beyond the remainder, so toNewYear
				// - 1 is the year's offset within the cycle and also the index of that year's own
				// start. For example, five cycles with a remainder in the cycle's 24th year give
				// 2024.
				if (CalendarConstants.NewYearTicks[toNewYear] > leftoverTicks)
				{
					break;
				}
			}

			Year = 1 + 400 * fourHundreds + toNewYear - 1;
			var leftoverTicksInCurrentYear = leftoverTicks - CalendarConstants.NewYearTicks[toNewYear - 1];

			var dayMonths = IsLeapYear(Year) ? CalendarConstants.DaysToMonth366 : CalendarConstants.DaysToMonth365;
			var monthIndex = 0;
			// Same search over month starts: monthIndex ends at the first month whose cumulative
			// start lies beyond the remainder, so the month is monthIndex and its start is at
			// index monthIndex - 1.
			for (monthIndex = 0; monthIndex < 12; ++monthIndex)
			{
				if (dayMonths[monthIndex] * CalendarConstants.DayInTicks > leftoverTicksInCurrentYear)
				{
					break;
				}
			}

			Month = 1 + monthIndex - 1;

			var leftoverTicksInMonth = leftoverTicksInCurrentYear -
				CalendarConstants.DayInTicks * dayMonths[monthIndex - 1];

			Day = 1 + (int)(leftoverTicksInMonth / CalendarConstants.DayInTicks);
			var ticksForHours = leftoverTicksInMonth - (Day - 1) * CalendarConstants.DayInTicks;

			Hour = (int)(ticksForHours / CalendarConstants.HourInTicks);
			var ticksForMinutes = ticksForHours - Hour * CalendarConstants.HourInTicks;

			Minute = (int)(ticksForMinutes / CalendarConstants.MinuteInTicks);
			var ticksForSeconds = ticksForMinutes - Minute * CalendarConstants.MinuteInTicks;

			Second = (int)(ticksForSeconds / CalendarConstants.SecondInTicks);
			var ticksForMilliseconds = ticksForSeconds - Second * CalendarConstants.SecondInTicks;

			Millisecond = (int)(ticksForMilliseconds / CalendarConstants.MillisecondInTicks);
		}

		/// <summary>
		/// Converts field by field with DateTimeKind.Utc. The DateTime constructor throws for
		/// values outside its range, and ToString depends on this conversion.
		/// </summary>
		public static implicit operator DateTime(Period period)
		{
			return new DateTime(period.Year, period.Month, period.Day, period.Hour, period.Minute, period.Second,
				period.Millisecond, DateTimeKind.Utc);
		}

		public static implicit operator Period(DateTime dateTime)
		{
			return new Period(dateTime);
		}

		public int Hour { get; private set; }

		public int Minute { get; private set; }

		public int Second { get; private set; }

		public int Millisecond { get; private set; }

		public long Ticks { get; private set; }

		/// <summary>
		/// Nearest leap year strictly before Year. It rounds down to a multiple of 4, steps back 4
		/// if Year itself was one, and steps back 4 more if that lands on a century not divisible
		/// by 400. For example, 1903 gives 1900 and then 1896, while 2004 gives 2000.
		/// </summary>
		public int PreviousLeapYear
		{
			get
			{
				var leapYear = Year;
				leapYear -= leapYear % 4;
				if (leapYear == Year)
				{
					leapYear -= 4;
				}

				if (leapYear % 400 != 0 && leapYear % 100 == 0)
				{
					leapYear -= 4;
				}

				return leapYear;
			}
		}

		/// <summary>
		/// Nearest leap year strictly after Year, skipping a century not divisible by 400; for
		/// example, 1897 gives 1900 and then 1904.
		/// </summary>
		public int NextLeapYear
		{
			get
			{
				var leapYear = Year;
				leapYear += 4 - leapYear % 4;
				if (leapYear % 400 != 0 && leapYear % 100 == 0)
				{
					leapYear += 4;
				}

				return leapYear;
			}
		}

		/// <summary>
		/// Nearest century year strictly before Year that is not divisible by 400. For example,
		/// 2150 gives 2100, and 2450 gives 2400 and then 2300.
		/// </summary>
		public int PreviousHundredthNonLeapYear
		{
			get
			{
				var nleap = Year;
				nleap -= nleap % 100;
				if (nleap == Year)
				{
					nleap -= 100;
				}

				if (nleap % 400 == 0)
				{
					nleap -= 100;
				}

				return nleap;
			}
		}

		/// <summary>
		/// Nearest such century strictly after Year; for example, 1950 gives 2000, which is
		/// divisible by 400, so the result is 2100.
		/// </summary>
		public int NextHundredthNonLeapYear
		{
			get
			{
				var nleap = Year;
				nleap += 100 - nleap % 100;
				if (nleap % 400 == 0)
				{
					nleap += 100;
				}

				return nleap;
			}
		}

		/// <summary>
		/// Small non-negative amounts are applied to the field and carried into AddSeconds.
		/// Negative or larger amounts rebuild all fields from the new tick total.
		/// </summary>
		public void AddMilliseconds(long milliseconds)
		{
			if (milliseconds < 0 || milliseconds > 1000000)
			{
				SetDataFromTicks(Ticks + milliseconds * CalendarConstants.MillisecondInTicks);
				return;
			}

			var previous = Millisecond;
			var keepCount = milliseconds / CalendarConstants.SecondInMilliseconds;
			Millisecond = (int)((Millisecond + milliseconds) % CalendarConstants.SecondInMilliseconds);
			var diff = Millisecond - previous;
			// Ticks move only by the change in this field. Any carried whole seconds move Ticks
			// later, inside AddSeconds.
			Ticks += diff * CalendarConstants.MillisecondInTicks;
			// A wrap past the unit boundary adds one more unit to carry. For example, 800 ms plus
			// 500 ms gives field 300, a diff of -500 ms and one second carried.
			if (Millisecond < previous)
			{
				keepCount++;
			}

			if (keepCount > 0)
			{
				AddSeconds(keepCount);
			}
		}

		/// <summary>
		/// Same carry scheme as AddMilliseconds, one unit up, carrying into AddMinutes.
		/// </summary>
		public void AddSeconds(long seconds)
		{
			if (seconds < 0 || seconds > 100000)
			{
				SetDataFromTicks(Ticks + seconds * CalendarConstants.SecondInTicks);
				return;
			}

			var previous = Second;
			var keepCount = seconds / CalendarConstants.MinuteInSeconds;
			Second = (int)((Second + seconds) % CalendarConstants.MinuteInSeconds);
			var diff = Second - previous;
			Ticks += diff * CalendarConstants.SecondInTicks;
			if (Second < previous)
			{
				keepCount++;
			}

			if (keepCount > 0)
			{
				AddMinutes(keepCount);
			}
		}

		/// <summary>
		/// For example, minute 50 plus 75 gives field 5 and Ticks minus 45 minutes. The carry is 1,
		/// plus 1 for the wrap, so AddHours(2) restores the net 75 minutes.
		/// </summary>
		public void AddMinutes(long minutes)
		{
			if (minutes < 0 || minutes > 10000)
			{
				SetDataFromTicks(Ticks + minutes * CalendarConstants.MinuteInTicks);
				return;
			}

			var previous = Minute;
			var keepCount = minutes / CalendarConstants.HourInMinutes;
			Minute = (int)((Minute + minutes) % CalendarConstants.HourInMinutes);
			var diff = Minute - previous;
			Ticks += diff * CalendarConstants.MinuteInTicks;
			if (Minute < previous)
			{
				keepCount++;
			}

			if (keepCount > 0)
			{
				AddHours(keepCount);
			}
		}

		/// <summary>
		/// Same scheme, carrying whole days into AddDays; for example, hour 22 plus 5 gives hour 3
		/// and one day.
		/// </summary>
		public void AddHours(long hours)
		{
			if (hours < 0 || hours > 1000)
			{
				SetDataFromTicks(Ticks + hours * CalendarConstants.HourInTicks);
				return;
			}

			var previous = Hour;
			var keepCount = hours / CalendarConstants.DayInHours;
			Hour = (int)((Hour + hours) % CalendarConstants.DayInHours);
			var diff = Hour - previous;
			Ticks += diff * CalendarConstants.HourInTicks;
			if (Hour < previous)
			{
				keepCount++;
			}

			if (keepCount > 0)
			{
				AddDays(keepCount);
			}
		}

		/// <summary>
		/// Steps of up to 100 days in either direction walk month by month through AddMonths;
		/// larger steps go through ticks.
		/// </summary>
		public void AddDays(long days)
		{
			if (Math.Abs(days) > 100)
			{
				SetDataFromTicks(Ticks + days * CalendarConstants.DayInTicks);
				return;
			}

			// The count is measured from day 1 of the current month. Day is reset to 1 without
			// touching Ticks; AddMonths then moves Ticks by whole months, and the final day
			// difference settles the rest.
			long keepCount = days;
			var previous = Day;
			keepCount += Day - 1;
			Day = 1;
			do
			{
				var dim = DaysInMonth(Year, Month);
				// For example, 30 January plus 5: a count of 34 from the 1st exceeds 31, so one
				// month is added with 3 left, and Day ends at 4 February. Ticks gain 31 days and
				// then lose 26.
				if (keepCount > 0 && ((Day + keepCount - 1) / dim) > 0)
				{
					AddMonths(1);
					keepCount -= dim;
				}
				else if (keepCount < 0 && ((Day + keepCount) <= 0))
				{
					// Going backward, it steps to the previous month and adds that month's length
					// to the negative count until the day fits.
					AddMonths(-1);
					var prev = 0;
					prev = DaysInMonth(Year, Month);
					keepCount += prev;
				}
				else
				{
					Day += (int)keepCount;
					keepCount = 0;
				}
			} while (keepCount != 0);

			var diff = Day - previous;
			Ticks += diff * CalendarConstants.DayInTicks;
		}

		/// <summary>
		/// Moves by whole months, keeping Day but clamping it to the target month's length. Ticks
		/// move by the common-year day count between the month starts plus LeapDaysBetween the old
		/// and new positions.
		/// </summary>
		public void AddMonths(int months)
		{
			if (months == 0)
			{
				return;
			}

			var startDate = new Period(this);
			var previous = Month;
			var previousYear = Year;
			long days = 0;

			// targetMonth is the zero-based month offset from January of the current year. For
			// example, March minus 5 gives -3, so Month is 12 + (-2) = 10 and Year changes by -14
			// / 12 = -1: October of the year before.
			var targetMonth = Month - 1 + months;
			if (targetMonth >= 0)
			{
				Month = targetMonth % 12 + 1;
				Year += targetMonth / 12;
			}
			else
			{
				Month = 12 + (targetMonth + 1) % 12;
				Year += (targetMonth - 11) / 12;
			}

			if (months > 0)
			{
				// When a year end is crossed, it counts the rest of the old year and the start of
				// the new one in the common-year table, plus 365 for each year wholly in between.
				if (Month < previous)
				{
					days = CalendarConstants.DaysToMonth365[12] - CalendarConstants.DaysToMonth365[previous - 1] +
						CalendarConstants.DaysToMonth365[Month - 1];
					days += (Year - previousYear - 1) * 365;
				}
				else
				{
					days = CalendarConstants.DaysToMonth365[Month - 1] -
						CalendarConstants.DaysToMonth365[previous - 1];
					days += (Year - previousYear) * 365;
				}

				Ticks += days * CalendarConstants.DayInTicks;

				// LeapDaysBetween runs here while Day is still unclamped.
				var leapDays = LeapDaysBetween(startDate, this);
				Ticks += leapDays * CalendarConstants.DayInTicks;
			}
			else
			{
				if (Month > previous)
				{
					days = CalendarConstants.DaysToMonth365[12] - CalendarConstants.DaysToMonth365[Month - 1] +
						CalendarConstants.DaysToMonth365[previous - 1];
					days += (previousYear - Year - 1) * 365;
				}
				else
				{
					days = CalendarConstants.DaysToMonth365[previous - 1] -
						CalendarConstants.DaysToMonth365[Month - 1];
					days += (previousYear - Year) * 365;
				}

				Ticks -= days * CalendarConstants.DayInTicks;
				var leapDays = LeapDaysBetween(startDate, this);
				Ticks -= leapDays * CalendarConstants.DayInTicks;
			}

			// Clamping pulls Ticks back by the excess days; for example, 31 March minus one month
			// ends on the last day of February.
			var dim = DaysInMonth(Year, Month);
			if (Day > dim)
			{
				Ticks -= (Day - dim) * CalendarConstants.DayInTicks;
				Day = dim;
			}
		}

		/// <summary>
		/// Keeps the offset within the year and re-adds it at the new year's start, taken from the
		/// 400-year tables. A change of leap status shifts Ticks by one day once that offset
		/// reaches the common-year start of March, and 29 February becomes 28 in a common year.
		/// </summary>
		public void AddYears(int years)
		{
			var prevYear = Year;
			var previousYear = (prevYear - 1) / 400;
			var inCurrentYear = Ticks - (previousYear * CalendarConstants.YearIn400YearsInTicks +
				CalendarConstants.NewYearTicks[(prevYear - 1) % 400]);

			Year += years;
			var currentYear = (Year - 1) / 400;
			Ticks = (long)currentYear * CalendarConstants.YearIn400YearsInTicks +
				CalendarConstants.NewYearTicks[(Year - 1) % 400] + inCurrentYear;

			if (IsLeapYear(prevYear) && !IsLeapYear(Year))
			{
				if (Month == 2 && Day == 29)
				{
					Day = 28;
				}

				if (inCurrentYear >= CalendarConstants.DaysToMonth365[2] * CalendarConstants.DayInTicks)
				{
					Ticks -= CalendarConstants.DayInTicks;
				}
			}
			else if (!IsLeapYear(prevYear) && IsLeapYear(Year))
			{
				if (inCurrentYear >= CalendarConstants.DaysToMonth365[2] * CalendarConstants.DayInTicks)
				{
					Ticks += CalendarConstants.DayInTicks;
				}
			}
		}

		/// <summary>
		/// New Period built from Ticks plus the span, with all fields rebuilt; Occurrence.End uses
		/// it with Duration.
		/// </summary>
		public Period With(TimeSpan span)
		{
			return new Period(Ticks + span.Ticks);
		}

		/// <summary>
		/// Checks only the year range, the month range and a positive day. Recurrence ends interval
		/// iteration when this turns false.
		/// </summary>
		public bool IsReal
		{
			get
			{
				if (Year > 0 && Year <= DateTime.MaxValue.Year && Month > 0 && Month <= DateTime.MaxValue.Month)
				{
					return Day > 0;
				}

				return false;
			}
		}

		public static bool IsHundrethNonLeapYear(int year)
		{
			return year % 100 == 0 && year % 400 != 0;
		}

		public static bool IsLeapYear(int year)
		{
			return year % 4 == 0 && !IsHundrethNonLeapYear(year);
		}

		/// <summary>
		/// This and the other comparison operators compare Ticks alone.
		/// </summary>
		public static bool operator >(Period period1, Period period2)
		{
			return period1.Ticks > period2.Ticks;
		}

		public static bool operator >=(Period period1, Period period2)
		{
			return period1.Ticks >= period2.Ticks;
		}

		public static bool operator <(Period period1, Period period2)
		{
			return period1.Ticks < period2.Ticks;
		}

		public static bool operator <=(Period period1, Period period2)
		{
			return period1.Ticks <= period2.Ticks;
		}

		public static TimeSpan operator -(Period period1, Period period2)
		{
			return TimeSpan.FromTicks(period1.Ticks - period2.Ticks);
		}

		/// <summary>
		/// Adding two Periods sums their tick counts into a TimeSpan.
		/// </summary>
		public static TimeSpan operator +(Period period1, Period period2)
		{
			return TimeSpan.FromTicks(period1.Ticks + period2.Ticks);
		}

		public static Period operator +(Period period1, TimeSpan period2)
		{
			return new Period(period1.Ticks + period2.Ticks);
		}

		public static Period operator -(Period period1, TimeSpan period2)
		{
			return new Period(period1.Ticks - period2.Ticks);
		}

		/// <summary>
		/// Counts 29 February days between the two periods, given in either order. It finds the end
		/// leap years with NextLeapYear and PreviousLeapYear and counts the multiples of 4 strictly
		/// between them. Each end year counts only when its period lies before (at the start) or
		/// after (at the finish) that year's February. Non-leap century years in the span are then
		/// subtracted.
		/// </summary>
		public static int LeapDaysBetween(Period period1, Period period2)
		{
			var days = 0;
			var startDate = period1 <= period2 ? period1 : period2;
			// == compares references here, so finishDate is whichever argument was not chosen as
			// startDate.
			var finishDate = startDate == period1 ? period2 : period1;
			var startYear = IsLeapYear(startDate.Year) ? startDate.Year : startDate.NextLeapYear;
			var finishYear = IsLeapYear(finishDate.Year) ? finishDate.Year : finishDate.PreviousLeapYear;

			if (startYear <= finishYear)
			{
				// For example, end years 2004 and 2016 give 12 / 4 - 1 = 2 inner leap years, 2008
				// and 2012, before the end years are added.
				days = (finishYear - startYear) / 4 - 1;
				if (startDate.Year < startYear || startDate.Month <= 2)
				{
					days++;
				}

				if (finishDate.Year > finishYear || finishDate.Month >= 3)
				{
					days++;
				}

				var date = new Period(startDate);
				// The private setters are used on a copy to read the century boundaries nearest
				// the two end leap years.
				date.Year = startYear;
				var leapPrev = date.NextHundredthNonLeapYear;
				date.Year = finishYear;
				var leapNext = date.PreviousHundredthNonLeapYear;
				if (leapPrev <= leapNext)
				{
					var nl = (leapNext - leapPrev) / 100 - 1;
					var nl1 = (leapNext - leapPrev) / 400;
					var divisors = nl - nl1;
					if (startYear <= leapPrev)
					{
						divisors++;
					}

					if (finishYear >= leapNext)
					{
						divisors++;
					}

					days -= divisors;
				}
			}

			return days;
		}

		/// <summary>
		/// Month length as a difference of the cumulative day tables. month must be 1 to 12, or
		/// ArgumentOutOfRangeException is thrown.
		/// </summary>
		public static int DaysInMonth(int year, int month)
		{
			if (month < 1 || month > 12)
			{
				throw new ArgumentOutOfRangeException("month");
			}

			var days = IsLeapYear(year) ? CalendarConstants.DaysToMonth366 : CalendarConstants.DaysToMonth365;
			return days[month] - days[month - 1];
		}

		public bool Equals(DateTime other)
		{
			return Ticks == other.Ticks;
		}

		/// <summary>
		/// Equality is by Ticks, and a null other gives false.
		/// </summary>
		public bool Equals(Period other)
		{
			return Ticks == other?.Ticks;
		}

		/// <summary>
		/// The hash is built from the mutable fields, so a Period used as a dictionary key must not
		/// be moved afterwards.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = 17;
				// ReSharper disable NonReadonlyMemberInGetHashCode
				hashCode = hashCode * 23 + Year.GetHashCode();
				hashCode = hashCode * 23 + Month.GetHashCode();
				hashCode = hashCode * 23 + Day.GetHashCode();
				hashCode = hashCode * 23 + Hour.GetHashCode();
				hashCode = hashCode * 23 + Minute.GetHashCode();
				hashCode = hashCode * 23 + Second.GetHashCode();
				hashCode = hashCode * 23 + Millisecond.GetHashCode();
				// ReSharper restore NonReadonlyMemberInGetHashCode

				return hashCode;
			}
		}

		public override string ToString()
		{
			return ((DateTime)this).ToString();
		}

		public int CompareTo(Period other)
		{
			return Ticks.CompareTo(other.Ticks);
		}
	}
}

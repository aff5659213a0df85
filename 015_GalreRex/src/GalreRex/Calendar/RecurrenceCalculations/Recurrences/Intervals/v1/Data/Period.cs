using System;
using System.Collections.Generic;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;

/// <summary>
/// Holds both calendar fields and Ticks, and every mutator must keep the two in step. Ordering and
/// equality use Ticks only, while the hash uses the fields, so that invariant is what keeps them
/// consistent.
/// </summary>
public class Period : IEquatable<Period>, IEquatable<DateTime>, IComparable<Period>
{
    /// <summary>
    /// 6 h × 3,600 s × 10,000,000 ticks/s = 216,000,000,000 ticks, so ticks divided by this gives
    /// quarter-days.
    /// </summary>
    private const long TicksPer6Hours = 216000000000L;

    /// <summary>
    /// Number of days in a non-leap year
    /// </summary>
    private const int DaysPerYear = 365;

    /// <summary>
    /// Number of days in 4 years
    /// </summary>
    private const int DaysPer4Years = DaysPerYear * 4 + 1; // 1461

    /// <summary>
    /// Number of days in 100 years
    /// </summary>
    private const int DaysPer100Years = DaysPer4Years * 25 - 1; // 36524

    /// <summary>
    /// Number of days in 400 years
    /// </summary>
    private const int DaysPer400Years = DaysPer100Years * 4 + 1; // 146097

    private const uint EafMultiplier = 2_939_745;
    private const uint EafDivider = 11_758_980;

    /// <summary>
    /// Alignment to earth orbit. March 1 based day number of year at which the occurrence of leap day should take place
    /// </summary>
    private const int March1BasedDayOfNewYear = 306;

    /// <summary>
    /// Starting at 0001-01-01, which is tick 0, lets the component constructors build a value
    /// purely by adding offsets.
    /// </summary>
    public int Year { get; private set; } = 1;
    public int Month { get; private set; } = 1;
    public int Day { get; private set; } = 1;


    /// <summary>
    /// Ticks keeps sub-millisecond precision that Millisecond drops, so converting back to DateTime
    /// can lose ticks.
    /// </summary>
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
    /// Years, then months, then days, so each step sees the month lengths of the date reached so
    /// far. Example (2024, 3, 31): AddYears(2023) gives 2024-01-01, AddMonths(2) gives 2024-03-01,
    /// AddDays(30) gives 2024-03-31.
    /// </summary>
    public Period(int year, int month, int day)
    {
        AddYears(year - 1);
        AddMonths(month - 1);
        AddDays(day - 1);
    }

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
    /// Tick 0, i.e. 0001-01-01 00:00:00.000.
    /// </summary>
    public static readonly Period MinValue = new Period(0);

    /// <summary>
    /// Date part as Period
    /// </summary>
    public Period Date
    {
        get { return new Period(Year, Month, Day); }
    }


    /// <summary>
    /// Ticks is authoritative here and every field is recomputed from it. The date is counted in
    /// 400-year cycles of 146,097 days, with the year starting in March so that the leap day falls
    /// last.
    /// </summary>
    private void SetDataFromTicks(long ticks)
    {
        Ticks = ticks;

        long cyclesOf400Years = Math.DivRem((Ticks / TicksPer6Hours | 3) + 1_224, DaysPer400Years, out long cen4y);

        ulong totalEra = (ulong)Math.BigMul((int)EafMultiplier, (int)cen4y | 3);
        var divisionRemainder = (ushort)((uint)totalEra / EafDivider);
        var remainder = 2_141 * divisionRemainder + 197_913;

        Year = (int)(100 * cyclesOf400Years + (long)(totalEra >> 32));
        Month = remainder >> 16;
        Day = (ushort)remainder / 2_141 + 1;

        // Days from this point on in a March-based year are January and February, so they belong
        // to the next calendar year and months 13–14 become 1–2.
        if (divisionRemainder >= March1BasedDayOfNewYear)
        {
            Year++;
            Month -= 12;
        }
        // Time fields come only from the remainder of Ticks and do not depend on the date
        // arithmetic above.
        Hour = (int)(Ticks % CalendarConstants.TicksPerDay / CalendarConstants.TicksPerHour);
        Minute = (int)(Ticks % CalendarConstants.TicksPerHour / CalendarConstants.TicksPerMinute);
        Second = (int)(Ticks % CalendarConstants.TicksPerMinute / CalendarConstants.TicksPerSecond);
        Millisecond = (int)(Ticks % CalendarConstants.TicksPerSecond / CalendarConstants.TicksPerMillisecond);
    }

    /// <summary>
    /// Always yields DateTimeKind.Utc. The DateTime constructor throws if any field is outside its
    /// range.
    /// </summary>
    public static implicit operator DateTime(Period period)
    {
        return new DateTime(period.Year, period.Month, period.Day, period.Hour, period.Minute, period.Second, period.Millisecond, DateTimeKind.Utc);
    }


    public static implicit operator Period(DateTime dateTime)
    {
        return new Period(dateTime);
    }

    #region Calendar assist properties


    public int Hour { get; private set; }

    public int Minute { get; private set; }

    public int Second { get; private set; }

    public int Millisecond { get; private set; }

    public long Ticks { get; private set; }


    /// <summary>
    /// Strictly earlier than Year, and it skips a century non-leap year. Example: 1904 gives 1900,
    /// which is not leap, so the result is 1896.
    /// </summary>
    public int PreviousLeapYear
    {
        get
        {
            var year = Year;
            year -= year % 4;

            if (year == Year)
            {
                year -= 4;
            }

            if (year % 400 != 0 && year % 100 == 0)
            {
                year -= 4;
            }

            return year;
        }
    }

    /// <summary>
    /// Strictly later than Year. Example: 1896 gives 1900, which is not leap, so the result is
    /// 1904.
    /// </summary>
    public int NextLeapYear
    {
        get
        {
            var year = Year;
            year += 4 - year % 4;

            if (year % 400 != 0 && year % 100 == 0)
            {
                year += 4;
            }

            return year;
        }
    }

    /// <summary>
    /// Strictly earlier century year not divisible by 400. Example: 2024 gives 2000, which is
    /// divisible by 400, so the result is 1900.
    /// </summary>
    public int PreviousHundredthNonLeapYear
    {
        get
        {
            int year = Year;
            year -= year % 100;

            if (year == Year)
            {
                year -= 100;
            }

            if (year % 400 == 0)
            {
                year -= 100;
            }

            return year;
        }
    }

    /// <summary>
    /// Strictly later century year not divisible by 400. Example: 1950 gives 2000, then 2100.
    /// </summary>
    public int NextHundredthNonLeapYear
    {
        get
        {
            var year = Year;
            year += 100 - year % 100;

            if (year % 400 == 0)
            {
                year += 100;
            }

            return year;
        }
    }

    #endregion


    #region Shifts

    /// <summary>
    /// Negative spans and spans over 1,000,000 go through Ticks. Smaller ones step the field and carry upward.
    /// Example: 900 ms + 250 gives Millisecond 150, Ticks −750 ms, then a 1 s carry, so the net
    /// change is +250 ms.
    /// </summary>
    public void AddMilliseconds(long milliseconds)
    {
        if (milliseconds < 0 || milliseconds > 1_000_000)
        {
            SetDataFromTicks(Ticks + milliseconds * CalendarConstants.TicksPerMillisecond);
            return;
        }

        var prevMillisecond = Millisecond;

        var secondsOverflow = milliseconds / 1000;

        Millisecond = (int)((Millisecond + milliseconds) % 1000);

        // This can be negative. The carried second makes up the rest of the tick change.
        var diffInMilliseconds = Millisecond - prevMillisecond;

        Ticks += diffInMilliseconds * CalendarConstants.TicksPerMillisecond;

        if (Millisecond < prevMillisecond)
        {
            secondsOverflow += 1;
        }

        if (secondsOverflow > 0)
        {
            AddSeconds(secondsOverflow);
        }
    }

    /// <summary>
    /// Same scheme as AddMilliseconds. The tick path is taken for negative spans and above 100,000 seconds.
    /// </summary>
    public void AddSeconds(long seconds)
    {
        if (seconds < 0 || seconds > 100_000)
        {
            SetDataFromTicks(Ticks + seconds * CalendarConstants.TicksPerSecond);
            return;
        }

        var prevSecond = Second;

        var minutesOverflow = seconds / 60;
        Second = (int)((Second + seconds) % 60);

        var diffInSeconds = Second - prevSecond;
        Ticks += diffInSeconds * CalendarConstants.TicksPerSecond;

        if (Second < prevSecond)
        {
            minutesOverflow += 1;
        }

        if (minutesOverflow > 0)
        {
            AddMinutes(minutesOverflow);
        }

    }

    /// <summary>
    /// Same scheme as AddMilliseconds. The tick path is taken for negative spans and above 10,000 minutes.
    /// </summary>
    public void AddMinutes(long minutes)
    {
        if (minutes < 0 || minutes > 10_000)
        {
            SetDataFromTicks(Ticks + minutes * CalendarConstants.TicksPerMinute);
            return;
        }

        var prevMinute = Minute;

        var hoursOverflow = minutes / 60;
        Minute = (int)((Minute + minutes) % 60);

        var diffInMinutes = Minute - prevMinute;
        Ticks += diffInMinutes * CalendarConstants.TicksPerMinute;

        if (Minute < prevMinute)
        {
            hoursOverflow += 1;
        }

        if (hoursOverflow > 0)
        {
            AddHours(hoursOverflow);
        }
    }

    /// <summary>
    /// Same scheme as AddMilliseconds. The tick path is taken for negative spans and above 1,000 hours.
    /// </summary>
    public void AddHours(long hours)
    {
        if (hours < 0 || hours > 1_000)
        {
            SetDataFromTicks(Ticks + hours * CalendarConstants.TicksPerHour);
            return;
        }
        var prevHour = Hour;

        var daysOverflow = hours / 24;
        Hour = (int)((Hour + hours) % 24);

        var diffInHours = Hour - prevHour;
        Ticks += diffInHours * CalendarConstants.TicksPerHour;

        if (Hour < prevHour)
        {
            daysOverflow += 1;
        }

        if (daysOverflow > 0)
        {
            AddDays(daysOverflow);
        }
    }

    /// <summary>
    /// Spans up to 100 days walk month by month, using the current Year and Month, so leap
    /// Februaries count. Example: Jan 30 + 5 moves to Feb 30 (+31 days) with span −26, then Day
    /// becomes 4, giving Feb 4.
    /// </summary>
    public void AddDays(long days)
    {
        if (Math.Abs(days) > 100)
        {
            SetDataFromTicks(Ticks + days * CalendarConstants.TicksPerDay);
            return;
        }

        var daysSpan = days;

        var prevDay = Day;
        // Day may be out of range for the month between iterations. Only its final value matters.
        do
        {
            var days_in_month = DaysInMonth(Year, Month);

            if (daysSpan > 0 && ((Day + daysSpan - 1) / days_in_month) > 0)
            {
                AddMonths(1);
                daysSpan -= days_in_month;
            }
            else if (daysSpan < 0 && (Day + daysSpan) <= 0)
            {
                AddMonths(-1);

                var days_in_prev_month = 0;
                days_in_prev_month = DaysInMonth(Year, Month);

                daysSpan += days_in_prev_month;
            }
            else
            {
                Day += (int)daysSpan;
                daysSpan = 0;
            }

        } while (daysSpan != 0);

        // AddMonths already moved Ticks for each month step, so only the net Day change is added
        // here, and the fields are then recomputed from Ticks.
        var diffInDays = Day - prevDay;

        SetDataFromTicks(Ticks + diffInDays * CalendarConstants.TicksPerDay);
    }

    /// <summary>
    /// Day is left unchanged even if the target month is shorter. AddDays relies on this.
    /// </summary>
    public void AddMonths(int months)
    {
        if (months == 0)
        {
            return;
        }
        var prev = new Period(this);
        var prevMonth = Month;
        var prevYear = Year;

        long tickDiff = 0;
        // Zero-based month index. Negative values are floored. Example: January − 1 gives −1, so
        // Month becomes 12 and Year goes down by 1.
        var preMonthValue = (Month - 1 + months);

        if (preMonthValue >= 0)
        {
            Month = (preMonthValue % 12) + 1;
            Year += (preMonthValue / 12);
        }
        else
        {
            Month = 12 + ((preMonthValue + 1) % 12);
            Year += ((preMonthValue - 11) / 12);
        }

        if (months > 0)
        {
            if (Month < prevMonth)
            {
                // Rest of the old year plus days into the new year, plus whole 365-day years in
                // between. Leap days are added afterwards.
                tickDiff = CalendarConstants.DaysToMonth365[12] - CalendarConstants.DaysToMonth365[prevMonth - 1] + CalendarConstants.DaysToMonth365[Month - 1];
                tickDiff += (Year - prevYear - 1) * DaysPerYear;
            }
            else
            {
                tickDiff = CalendarConstants.DaysToMonth365[Month - 1] - CalendarConstants.DaysToMonth365[prevMonth - 1];
                tickDiff += (Year - prevYear) * DaysPerYear;
            }

            Ticks += tickDiff * CalendarConstants.TicksPerDay;

            // In case we have leap days between plus month addition, we add this days as well
            var leapDaysInBetween = LeapDaysBetween(prev, this);
            Ticks += leapDaysInBetween * CalendarConstants.TicksPerDay;
        }
        else
        {
            if (Month > prevMonth)
            {
                tickDiff = CalendarConstants.DaysToMonth365[12] - CalendarConstants.DaysToMonth365[Month - 1] + CalendarConstants.DaysToMonth365[prevMonth - 1];
                tickDiff += (prevYear - Year - 1) * DaysPerYear;
            }
            else
            {
                tickDiff = CalendarConstants.DaysToMonth365[prevMonth - 1] - CalendarConstants.DaysToMonth365[Month - 1];
                tickDiff += (prevYear - Year) * DaysPerYear;
            }

            Ticks -= tickDiff * CalendarConstants.TicksPerDay;

            // In case we have leap days between plus month addition, we add this days as well
            var leapDaysInBetween = LeapDaysBetween(prev, this);
            Ticks -= leapDaysInBetween * CalendarConstants.TicksPerDay;
        }

        return;
    }

    /// <summary>
    /// Keeps the offset from January 1 and re-anchors it to the new year's start. It moves one day
    /// when leap status changes and the offset is at or past March 1 of a common year. Month and
    /// Day are untouched, except that February 29 becomes February 28 in a common year.
    /// </summary>
    public void AddYears(int years)
    {
        var initialYear = Year;

        var launchYearsOffset = (initialYear - 1) / 400;
        var ticksWithinLaunchYear = Ticks - (launchYearsOffset * CalendarConstants.TicksPer400Years + CalendarConstants.NewYearTicks[((initialYear - 1) % 400)]);

        Year += years;

        var newLaunchYearsOffset = (Year - 1) / 400;
        Ticks = newLaunchYearsOffset * CalendarConstants.TicksPer400Years + CalendarConstants.NewYearTicks[((400 + Year - 1) % 400)] + ticksWithinLaunchYear;

        if ((IsLeapYear(initialYear)) && (!IsLeapYear(Year)))
        {
            if (Month == 2 && Day == 29)
            {
                Day = 28;
            }
            if (ticksWithinLaunchYear >= CalendarConstants.DaysToMonth365[2] * CalendarConstants.TicksPerDay)
            {
                Ticks -= CalendarConstants.TicksPerDay;
            }
        }
        else if ((!IsLeapYear(initialYear)) && (IsLeapYear(Year)))
        {
            if (ticksWithinLaunchYear >= CalendarConstants.DaysToMonth365[2] * CalendarConstants.TicksPerDay)
            {
                Ticks += CalendarConstants.TicksPerDay;
            }
        }
    }
    #endregion


    #region Additional functions

    /// <summary>
    /// Returns a new Period. This instance is not changed.
    /// </summary>
    public Period With(TimeSpan span)
    {
        return new Period(Ticks + span.Ticks);
    }

    /// <summary>
    /// Determines if the particular Period has real value
    /// </summary>
    public bool IsReal
    {
        // Checks only that Year, Month and Day are in range. Day is not checked against the
        // month's length.
        get
        {
            if (Year <= 0 || Year > DateTime.MaxValue.Year)
            {
                return false;
            }

            if (Month <= 0 || Month > DateTime.MaxValue.Month)
            {
                return false;
            }

            if (Day <= 0)
            {
                return false;
            }

            return true;
        }
    }
    #endregion


    #region Static functions

    /// <summary>
    /// Verifies if it is a non-leap year multipler of 100 (ex. 1900)
    /// List another way - verifies year that MUST be non-leap even if IsLeapYear(year) == true
    /// </summary>
    public static bool IsHundrethNonLeapYear(int year)
    {
        return ((year % 100 == 0) && (year % 400 != 0));
    }

    /// <summary>
    /// Determins leap year
    /// </summary>
    public static bool IsLeapYear(int year)
    {
        //if divided by 4, and that's not hundreth non-leap year -> it is a leap year
        return ((year % 4 == 0) && (!IsHundrethNonLeapYear(year)));
    }
    #endregion


    #region Comparison override

    /// <summary>
    /// Comparison uses Ticks only. A null operand throws.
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
    /// Calculates how many leap days (if any) are between given periods
    /// </summary>
    /// <remarks>
    /// This function required mostly for AddMonth() operation, but available as public to task clients
    /// </remarks>
    public static int LeapDaysBetween(Period period1, Period period2)
    {
        // Counts February 29ths between the two periods in either argument order. Example: 2023-06
        // to 2025-01 gives nearest and last as 2024, so −1 + 1 + 1 = 1.
        int leap_days = 0;

        //first check the earliest year available and nearest leap year to it - what is the distance between
        Period earlier_period = (period1 <= period2) ? period1 : period2;
        Period latter_Period = (earlier_period == period1) ? period2 : period1;

        //check that the year has to be Leap, or next one is
        int nearest_leap_year = IsLeapYear(earlier_period.Year) ? earlier_period.Year : earlier_period.NextLeapYear;

        int last_leap_year = IsLeapYear(latter_Period.Year) ? latter_Period.Year : latter_Period.PreviousLeapYear;

        if (nearest_leap_year <= last_leap_year)
        {
            // The count excludes both end leap years. Each is added back only if its Feb 29 lies
            // inside the range.
            leap_days = ((last_leap_year - nearest_leap_year) / 4) - 1;

            if (earlier_period.Year < nearest_leap_year || earlier_period.Month <= 2)
            {
                leap_days++;
            }

            if (latter_Period.Year > last_leap_year || latter_Period.Month >= 3)
            {
                leap_days++;
            }

            // Works on a copy so that neither argument's Year changes.
            Period mod_period = new Period(earlier_period);
            mod_period.Year = nearest_leap_year;

            int nearest_hundrerd = mod_period.NextHundredthNonLeapYear;
            mod_period.Year = last_leap_year;
            int previous_hundred = mod_period.PreviousHundredthNonLeapYear;
            // Century years not divisible by 400 were counted by the 4-year steps, so they are
            // removed here.
            if (nearest_hundrerd <= previous_hundred)
            {
                int missing_leap_days_period = ((previous_hundred - nearest_hundrerd) / 100) - 1;
                int missing_leaps_groups = (previous_hundred - nearest_hundrerd) / 400;
                int missing_non_leap_days = missing_leap_days_period - missing_leaps_groups;
                if (nearest_leap_year <= nearest_hundrerd)
                {
                    //because it was counted in leap_days calculation
                    missing_non_leap_days++;
                }

                if (last_leap_year >= previous_hundred)
                {
                    //because it was counted in leap_days calculation
                    missing_non_leap_days++;
                }

                leap_days -= missing_non_leap_days;
            }
        }

        return leap_days;
    }


    /// <summary>
    /// Calculates how many days are in a mentioned month
    /// </summary>
    /// <param name="year">Exact year</param>
    public static int DaysInMonth(int year, int month)
    {
        // Month must be 1–12.
        if (month < 1 || month > 12)
        {
            throw new ArgumentOutOfRangeException("month");
        }
        var data366 = IsLeapYear(year) ? CalendarConstants.DaysToMonth366 : CalendarConstants.DaysToMonth365;
        return data366[month] - data366[month - 1];
    }
    #endregion


    #region Comparer, Equals, GetHashCode

    /// <summary>
    /// Compares raw ticks only. Kind is ignored.
    /// </summary>
    public bool Equals(DateTime other)
    {
        return Ticks == other.Ticks;
    }

    public bool Equals(Period? other)
    {
        // False for null, because a long never equals a null long?.
        return Ticks == other?.Ticks;
    }

    public override int GetHashCode()
    {
        unchecked
        {
            int hash = 17;

            hash = hash * 23 + Year.GetHashCode();
            hash = hash * 23 + Month.GetHashCode();
            hash = hash * 23 + Day.GetHashCode();

            hash = hash * 23 + Hour.GetHashCode();
            hash = hash * 23 + Minute.GetHashCode();
            hash = hash * 23 + Second.GetHashCode();
            hash = hash * 23 + Millisecond.GetHashCode();

            return hash;
        }
    }
    #endregion


    public override string ToString()
    {
        return ((DateTime)this).ToString();
    }

    /// <summary>
    /// other must not be null.
    /// </summary>
    public int CompareTo(Period other)
    {
        return Ticks.CompareTo(other.Ticks);
    }
}

/*
 * Base for iterators whose occurrences fall on a set day of a month. When the calendar days of
 * Pattern.Start and ZonedStart differ, the constructor records a one-day calibration. Across a
 * month boundary it also records a flag saying the day belongs to the previous or next month.
 * GetRealDay applies these settings to any period, and GetClosestPeriod uses it to push a period
 * that has passed its day on to the next interval.
 */
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;

/// <summary>
///     Fixed day pattern is any kind of day-based pattern but <see cref="WeeklyPattern" />, starting from first day of month of a <see cref="FixedDayPattern.Day" />.
/// </summary>
internal abstract class FixedDayPatternIterator<TPattern> : PatternIterator<TPattern>
    where TPattern : FixedDayPattern
{
    /// <summary>
    /// These two flags are set only when Pattern.Start and ZonedStart fall in different months and
    /// ZonedStart sits on the pattern day clamped to its month's length.
    /// </summary>
    public bool startFromNextMonth;

    public bool startFromPreviousMonth;
    /// <summary>
    /// Holds -1, 0 or +1 days to add to the chosen day, fixed once by the constructor.
    /// </summary>
    private readonly int timeZoneDayCalibration;

    protected FixedDayPatternIterator(TPattern pattern) : base(pattern)
    {
        if (Pattern.Start.Day != ZonedStart.Day)
        {
            timeZoneDayCalibration = Pattern.Start.Ticks < ZonedStart.Ticks ? -1 : 1;
            if (Pattern.Start.Month != ZonedStart.Month)
            {
                var dayInMonth = Math.Min(Period.DaysInMonth(ZonedStart.Year, ZonedStart.Month), Pattern.Day);

                if (ZonedStart.Day == dayInMonth)
                {
                    startFromPreviousMonth = timeZoneDayCalibration > 0;
                    startFromNextMonth = timeZoneDayCalibration < 0;
                }
            }
        }
        else
        {
            timeZoneDayCalibration = 0;
        }
    }

    /// <summary>
    /// Returns correct day, taking specified month day or time zone calibration day into account.
    /// </summary>
    protected int GetRealDay(Period period)
    {
        int day;
        if (startFromPreviousMonth)
        {
            // The day is counted back from the end of the previous month. With Pattern.Day 31, a
            // 31-day previous month and calibration +1, the result is 31 + 1 - 31 = 1, the first
            // of the period's month.
            var previousMonth = new Period(period);
            previousMonth.AddMonths(-1);
            previousMonth.AddDays(1 - previousMonth.Day);
            var daySet = Pattern.Day;
            var previousMonthDaysCount = Period.DaysInMonth(previousMonth.Year, GetPeriodMonth(previousMonth));
            if (Pattern.Day > previousMonthDaysCount)
            {
                daySet = previousMonthDaysCount;
            }
            day = daySet + timeZoneDayCalibration - previousMonthDaysCount;
        }
        else if (startFromNextMonth)
        {
            // The last day of the period's month.
            day = Period.DaysInMonth(period.Year, period.Month);
        }
        else
        {
            // Short months clamp the day before calibration is added. Pattern.Day 31 in a 30-day
            // month with calibration -1 yields 29.
            var daySet = Pattern.Day;
            var daysCount = Period.DaysInMonth(period.Year, GetPeriodMonth(period));
            if (Pattern.Day > daysCount)
            {
                daySet = daysCount;
            }
            day = daySet + timeZoneDayCalibration;
        }

        return day;
    }

    public override Period GetClosestPeriod(Period start)
    {
        var intervalStart = new Period(start);
        // With the default GetPeriodMonth the copy shares start's month, so only the day test can
        // advance it. For example, a day of 10 with no calibration and a start on the 15th moves
        // one interval on.
        if (start.Month > GetPeriodMonth(intervalStart) ||
            start.Month == GetPeriodMonth(intervalStart) && start.Day > GetRealDay(intervalStart))
        {
            MoveToNextInterval(intervalStart);
        }

        return intervalStart;
    }

    /// <summary>
    /// Hook that picks which month's length clamps the day. The default uses the period's own
    /// month.
    /// </summary>
    protected virtual int GetPeriodMonth(Period period) => period.Month;
}

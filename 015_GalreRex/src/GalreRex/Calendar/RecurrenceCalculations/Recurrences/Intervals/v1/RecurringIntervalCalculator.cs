/*
 * Produces the start times of a recurring pattern's occurrences inside a window, either walking
 * forward from a start point or backward from an end point. An iterator is picked by the pattern's
 * runtime type. The calculator first asks it to jump near the window, then aligns the result with
 * GetClosestPeriod, then steps one interval at a time. MoveToNextInterval and
 * MoveToPreviousInterval change the period passed to them, and the loops here depend on that.
 * Every jump or step past an occurrence lowers the number of occurrences the pattern still allows,
 * and that number is returned with the list.
 */
using System.Collections.Generic;
using System;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1.iterators;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v1;

public class RecurringIntervalCalculator : IRecurringIntervalCalculator
{
    /// <summary>
    /// Returns up to IntervalsCount occurrence starts in ascending order, together with the
    /// occurrence budget left at the first candidate.
    /// </summary>
    public RecurrenceIntervalsData GetIntervals(RecurringPattern pattern, DateTime2 from, DateTime2 end)
    {
        var iterator = CreateIterator(pattern);
        var occurrencesCount = 0;
        long maxOccurrencesCount = pattern.OccurrencesCount;
        Period period = new Period(pattern.Start.Ticks);
        // The iterator is jumped forward only when from lies after the pattern start. Otherwise
        // iteration begins at the pattern start with the full OccurrencesCount.
        if (from > pattern.Start)
        {
            var periodFrom = new Period(from.Ticks);
            period = iterator.GetNearestOccurrenceStartDate(period, periodFrom, out maxOccurrencesCount);
            var closestPeriod = iterator.GetClosestPeriod(period);
            var interval = iterator.GetRecurringInterval(closestPeriod);
            // The jump lands at or before from, so this walks forward while OccurrenceHelper still
            // reports the interval as before the first wanted occurrence. Each step spends one
            // allowed occurrence.
            while (OccurrenceHelper.IsBeforeFirstOccurrence(interval.Start, from.Ticks, end.Ticks, pattern.Duration.Ticks, false))
            {
                iterator.MoveToNextInterval(closestPeriod);
                maxOccurrencesCount--;
                interval = iterator.GetRecurringInterval(closestPeriod);
            }
            period = closestPeriod;
        }

        // maxOccurrencesCount is not changed after this point, so the returned budget is the one
        // the loop below is checked against.
        var originalMaxOccurrencesCount = maxOccurrencesCount;

        var startDate = iterator.GetClosestPeriod(period);
        List<DateTime2> intervals = new List<DateTime2>((int)pattern.IntervalsCount);
        // Each pass counts one occurrence before testing it. With 3 occurrences left, the fourth
        // pass gives occurrencesCount 4 > 3 and stops. An unreal period, a start past end or a
        // start past RecursUntil also ends the loop, so fewer than IntervalsCount starts can come
        // back.
        for (int i = 0; i < pattern.IntervalsCount; i++)
        {
            if (!startDate.IsReal)
            {
                break;
            }
            occurrencesCount++;

            var recurringInterval = iterator.GetRecurringInterval(startDate);
            if (recurringInterval.Start > end.Ticks ||
                recurringInterval.Start > pattern.RecursUntil ||
                occurrencesCount > maxOccurrencesCount)
            {
                break;
            }

            // The stored value comes from GetRecurringInterval rather than from startDate. For
            // fixed-day patterns that call moves the day within the month, so the two can differ.
            intervals.Add(new DateTime2(recurringInterval.Start));

            iterator.MoveToNextInterval(startDate);
        }

        return new RecurrenceIntervalsData(intervals, originalMaxOccurrencesCount);
    }

    /// <summary>
    /// Mirror of GetIntervals that collects starts in descending order. It begins at the latest
    /// occurrence not past the capped window end or the last occurrence that OccurrencesCount
    /// allows.
    /// </summary>
    public RecurrenceIntervalsData GetReverseIntervals(RecurringPattern pattern, DateTime2 from, DateTime2 end)
    {
        var iterator = CreateIterator(pattern);
        var occurrencesCount = 0;
        long maxOccurrencesCount = pattern.OccurrencesCount;

        long calculatedEnd = pattern.RecursUntil;
        // RecursUntil is moved one tick later before it caps the window end. long.MaxValue is
        // skipped because adding one to it would overflow.
        if (calculatedEnd != long.MaxValue)
        {
            calculatedEnd += 1;
        }

        Period period = new Period(pattern.Start.Ticks);
        var periodFrom = new Period(from.Ticks);
        var periodEnd = new Period(Math.Min(end.Ticks, calculatedEnd));
        // Lands on the last occurrence start at or before periodEnd that OccurrencesCount allows.
        // The out value is the budget minus the whole intervals lying before from.
        period = iterator.GetFurthestOccurrenceStartDate(period, periodFrom, periodEnd, out maxOccurrencesCount);
        var closestPeriod = iterator.GetClosestPeriod(period);
        var interval = iterator.GetRecurringInterval(closestPeriod);
        // Walks backward while IsBeforeFirstOccurrence, in reverse mode, still flags the interval,
        // spending one allowed occurrence per step.
        while (OccurrenceHelper.IsBeforeFirstOccurrence(interval.Start, from.Ticks, periodEnd.Ticks, pattern.Duration.Ticks, true))
        {
            iterator.MoveToPreviousInterval(closestPeriod);
            maxOccurrencesCount--;
            interval = iterator.GetRecurringInterval(closestPeriod);
        }
        period = closestPeriod;

        var originalMaxOccurrencesCount = maxOccurrencesCount;

        var startDate = iterator.GetClosestPeriod(period);
        // An unreal aligned period is stepped back one interval. If it is still unreal, the loop
        // below ends at once with an empty list.
        if (!startDate.IsReal)
        {
            iterator.MoveToPreviousInterval(startDate);
        }

        var intervals = new List<DateTime2>((int)pattern.IntervalsCount);
        for (int i = 0; i < pattern.IntervalsCount; i++)
        {
            if (!startDate.IsReal)
            {
                break;
            }
            occurrencesCount++;

            interval = iterator.GetRecurringInterval(startDate);
            // RecursUntil is not tested again here because it already capped periodEnd. The stop
            // test relies on the reverse-mode check against that end and on the occurrence budget.
            if (OccurrenceHelper.IsAfterLastOccurrence(interval.Start, from.Ticks, periodEnd.Ticks, pattern.Duration.Ticks, true) ||
                occurrencesCount > maxOccurrencesCount)
            {
                break;
            }

            intervals.Add(new DateTime2(interval.Start));

            iterator.MoveToPreviousInterval(startDate);
        }

        return new RecurrenceIntervalsData(intervals, originalMaxOccurrencesCount);
    }

    /// <summary>
    /// Maps each known pattern type to its iterator. Any other type, including null (which only the
    /// discard arm matches), throws NotImplementedException.
    /// </summary>
    private IPatternIterator CreateIterator(RecurringPattern pattern)
    {
        IPatternIterator iterator = pattern switch
        {
            SecondlyPattern secondlyPattern => new SecondlyPatternIterator(secondlyPattern),
            MinutelyPattern minutelyPattern => new MinutelyPatternIterator(minutelyPattern),
            HourlyPattern hourlyPattern => new HourlyPatternIterator(hourlyPattern),
            DailyPattern dailyPattern => new DailyPatternIterator(dailyPattern),
            WeeklyPattern weeklyPattern => new WeeklyPatternIterator(weeklyPattern),
            MonthlyFixedDayPattern monthlyFixedDayPattern => new MonthlyFixedDayPatternIterator(monthlyFixedDayPattern),
            YearlyFixedDayPattern yearlyFixedDayPattern => new YearlyFixedDayPatternIterator(yearlyFixedDayPattern),
            MonthlyWeekDayPattern monthlyWeekDayPattern => new MonthlyWeekDayPatternIterator(monthlyWeekDayPattern),
            YearlyWeekDayPattern yearlyWeekDayPattern => new YearlyWeekDayPatternIterator(yearlyWeekDayPattern),
            _ => throw new NotImplementedException($"Unrecognized pattern: {pattern}")
        };

        return iterator;
    }
}

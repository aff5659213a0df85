using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;

/// <summary>
/// Walks the precomputed intervals, shifting them one period at a time, and yields each occurrence
/// in the window that is not deleted.
/// </summary>
abstract class RecurrenceCalculatorBase<TResult> : IRecurrenceCalculator<TResult>
{
    protected abstract TResult GetResult(long ticks, TimeSpan duration, RecurrenceInfo info);

    /// <summary>
    /// Gives the change in the zone's UTC offset relative to the offset at the series start, so
    /// wall-clock times stay fixed across DST changes. UTC has no change.
    /// </summary>
    private long GetStartTimeZoneDifference(long ticks, long initialStartOffset, DateTimeZone startTimeZone)
    {
        long difference = 0;

        if (startTimeZone.Id != "UTC")
        {
            difference = startTimeZone.GetUtcOffsetTicks(ticks) - initialStartOffset;
        }

        return difference;
    }

    public virtual IEnumerable<TResult> Calculate(RecurrenceInfo info)
    {
        int reverseModifier = info.Reverse ? -1 : 1;
        // For example, MaxIntervalsCount 14 with IntervalsCount 2 gives 7 iterations per period.
        long maxIterationCount = info.Pattern.MaxIntervalsCount / info.Pattern.IntervalsCount;
        long intervalLength;
        
        try
        {
            // With Interval 2 and 7 ticks of MinIntervalTicks per unit, the shift per pass is 2 ×
            // 1 = 2. Overflow ends the sequence.
            intervalLength = checked(info.Pattern.Interval * (info.Pattern.MinIntervalTicks / maxIterationCount));
        }
        catch (OverflowException)
        {
            yield break;
        }
            
        long occurrencesCount = 0;
        long intervalIterations = 0;
        long patternEnd = info.Pattern.RecursUntil;

        if (patternEnd != long.MaxValue)
        {
            // Makes the end exclusive while keeping RecursUntil itself inclusive. long.MaxValue is
            // left as is so it cannot wrap.
            patternEnd++;
        }
            
        long startTicks = Math.Max(info.From.Ticks, info.Pattern.Start.Ticks);
        long endTicks = Math.Min(info.To.Ticks, patternEnd);

        // Repeats the interval set one period further each pass. The loop ends only through yield
        // break.
        while (true)
        {
            RecurrenceIntervalsData recurrenceIntervalsData = info.IntervalsData;

            foreach (DateTime interval in recurrenceIntervalsData.Intervals)
            {
                long ticks = 0;
                TimeSpan occurrenceDuration = info.Pattern.Duration;
                
                try
                {
                    long oiTicks = checked(interval.Ticks + (reverseModifier * intervalIterations * intervalLength));
                    long ticksDiff = GetStartTimeZoneDifference(oiTicks, info.InitialStartOffset, info.StartTimeZone);
                    ticks = checked(oiTicks - ticksDiff);

                    // When the end zone differs, the duration is shortened by that zone's offset
                    // change less the start shift.
                    if (info.Pattern.StartTimeZone != info.Pattern.EndTimeZone)
                    {
                        long endTicksDiff = info.EndTimeZone.GetUtcOffsetTicks(oiTicks + info.Pattern.Duration.Ticks) - info.InitialEndOffset - ticksDiff;
                        occurrenceDuration = info.Pattern.Duration.Subtract(TimeSpan.FromTicks(endTicksDiff));
                    }
                }
                catch (OverflowException)
                {
                    // Going backward, an out-of-range value only skips this interval; going
                    // forward, every later value is also out of range.
                    if (info.Reverse) continue;
                    else yield break;
                }
                catch (ArgumentOutOfRangeException)
                {
                    if (info.Reverse) continue;
                    else yield break;
                }

                // Reverse iteration has passed the earliest representable time.
                if (info.Reverse && ticks < 0) yield break;
                if (ticks + occurrenceDuration.Ticks > DateTime.MaxValue.Ticks) yield break;
                if (OccurrenceHelper.IsBeforeFirstOccurrence(ticks, startTicks, endTicks, occurrenceDuration.Ticks, info.Reverse)) continue;
                occurrencesCount++;
                // OccurrencesCount limits how many occurrences are counted, including deleted
                // ones, because deletions are checked after the count.
                if (OccurrenceHelper.IsAfterLastOccurrence(ticks, startTicks, endTicks, occurrenceDuration.Ticks, info.Reverse)
                    || occurrencesCount > info.IntervalsData.OccurrencesCount) 
                {
                    yield break;
                }
                if (info.Pattern.DeletedOccurrences.Contains(ticks)) continue;
                yield return GetResult(ticks, occurrenceDuration, info);
            }

            intervalIterations++;
        }
    }
}

/*
 * Produces Occurrence2 records for a recurring pattern by merging the base calculator's generated
 * occurrences with the pattern's overridden ones. Start order is ascending, or descending when
 * info.Reverse is set. Overrides are filtered and sorted once, then Calculate moves a cursor
 * through them. Each override is emitted before the first generated occurrence it precedes, and
 * any left over are flushed after generation ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using Occurrence = OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data.Occurrence2;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;

namespace OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Calculation;

class ExtendedRecurrenceCalculator : RecurrenceCalculatorBase<Occurrence>
{
    private IReadOnlyList<Occurrence> GetOrderedExceptions(RecurringPattern pattern, DateTime from, DateTime to, int reverseModifier)
    {
        // Keeps overrides that overlap the window (end after from, start before to) and start no
        // later than RecursUntil ticks, then drops any whose RecurrenceId is in
        // DeletedOccurrences.
        List<Occurrence> exceptions = pattern.OverriddenOccurrences
            .Where(oe => oe.End > from && oe.Start < to && (oe.Start.Ticks <= pattern.RecursUntil))
            .Where(x => !pattern.DeletedOccurrences.Contains(x.RecurrenceId)).ToList();
        // A modifier of -1 negates every comparison, so reverse walks get descending start order.
        exceptions.Sort((a, b) => reverseModifier * a.Start.CompareTo(b.Start));
        return exceptions;
    }

    private bool AreTicksBeforeException(long ticks, long exceptionStart, bool reverse)
    {
        // In reverse, an exception comes "before" the occurrence when it starts later.
        if (!reverse) return exceptionStart < ticks;
        return exceptionStart > ticks;
    }

    public override IEnumerable<Occurrence> Calculate(RecurrenceInfo info)
    {
        int reverseModifier = info.Reverse ? -1 : 1;

        int nextOrderedExceptionIndex = 0;
        IReadOnlyList<Occurrence> orderedExceptions = GetOrderedExceptions(
            info.Pattern, info.From, info.To, reverseModifier);

        // With no intervals, only the overrides are emitted, already in the requested order.
        if (info.IntervalsData.Intervals.Count == 0)
        {
            foreach (Occurrence exception in orderedExceptions)
            {
                yield return exception;
            }

            yield break;
        }

        foreach (Occurrence occurrence in base.Calculate(info))
        {
            
            for (int i = nextOrderedExceptionIndex; i < orderedExceptions.Count; i++)
            {
                Occurrence exception = orderedExceptions[i];
                // The cursor only advances, so each override is yielded at most once. An override
                // with the same start as the occurrence is not emitted here.
                if (!AreTicksBeforeException(occurrence.Start.Ticks, exception.Start.Ticks, info.Reverse)) break;
                yield return exception;
                nextOrderedExceptionIndex = i+1;
            }

            // A generated slot that has an override is skipped, because the override itself comes
            // from the sorted list.
            if (!info.Pattern.ContainsOverriddenOccurrence(occurrence.Start.Ticks))
            {
                try
                {
                    // Probes whether the ticks form a valid DateTime. Out-of-range ticks stop
                    // generation, but the remaining overrides are still flushed below.
                    _ = new DateTime(occurrence.Start.Ticks, DateTimeKind.Utc);
                }
                catch (ArgumentOutOfRangeException)
                {
                    break;
                }

                yield return occurrence;
            }

        }

        for (int i = nextOrderedExceptionIndex; i < orderedExceptions.Count; i++)
        {
            yield return orderedExceptions[i];
        }
    }

    protected override Occurrence GetResult(long ticks, TimeSpan duration, RecurrenceInfo info)
    {
        DateTime start = new DateTime(ticks, DateTimeKind.Utc);
        return new Occurrence
        {
            Start = start,
            Duration = duration,
            StartTimeZone = info.Pattern.StartTimeZone,
            EndTimeZone = info.Pattern.EndTimeZone,
            RecurrenceId = start.Ticks
        };
    }
}

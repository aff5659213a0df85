/*
 * Finds overlaps between two recurring patterns, or between patterns, explicit occurrence lists
 * and time ranges. For two patterns, GetConflictingDistances walks the interval starts of the
 * pattern with the longer interval against those of the other. It emits each start offset at which
 * occurrences overlap, with the period after which that overlap repeats and how many repeats
 * remain. GetConflicts then expands these into concrete pairs pass by pass, stepping each distance
 * by its period. It decrements each distance's ConflictsCount as it goes. Overridden occurrences
 * are checked separately by generating the other pattern's occurrences inside their span through
 * the factory.
 */
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Data;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Intervals.v2;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences.Patterns;
using OfficeSuite.Calendar.RecurrenceCalculations.Recurrences;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Default implementation of <see cref="IRecurrenceService"/>. Acts as a wrapper for existing components.
/// </summary>
public class RecurrenceService : IRecurrenceService
{
    /// <summary>
    /// Used only by GetOccurrences, which builds a full recurrence for each lookup.
    /// </summary>
    private readonly IRecurrenceFactory recurrenceFactory;

    public RecurrenceService(IRecurrenceFactory recurrenceFactory)
    {
        this.recurrenceFactory = recurrenceFactory;
    }

    public IEnumerable<ConflictingDistance> GetConflictingDistances(RecurringPattern event1, RecurringPattern event2)
    {
        // With DateTime.MaxValue as the end, the search is bounded only by the patterns'
        // RecursUntil, OccurrencesCount and the DateTime range.
        return GetConflictingDistances(event1, event2, (DateTime2)DateTime.MaxValue);
    }

    /// <summary>
    /// Builds a ConflictingDistance when both starts fall inside the DateTime range and before the
    /// relevant RecursUntil. A false return is treated by the caller as the end of the whole
    /// search.
    /// </summary>
    private bool TryGetConflictingDistance(
        DateTime2 period,
        TimeSpan distance,
        long recurrenceDistances,
        long longerDistance,
        long shorterEventMaxOccurrences,
        long longerEventMaxOccurrence,
        DateTime2 shorterInterval,
        DateTime2 longerInterval,
        RecurringPattern shorterEvent,
        RecurringPattern longerEvent,
        out ConflictingDistance? conflictingDistance)
    {
        conflictingDistance = null;

        long p;
        try
        {
            // The repeat period is the least common multiple of the two interval lengths. For
            // intervals of 3 and 2 days, recurrenceDistances is 2, so p is 6 days.
            p = checked(longerDistance * recurrenceDistances);

            if (p > DateTime.MaxValue.Ticks)
            {
                // An overflowing or out-of-range period is clamped to one tick past the DateTime
                // range, so the divisions below still get a positive divisor.
                p = DateTime.MaxValue.Ticks + 1L;
            }
        }
        catch (OverflowException)
        {
            p = DateTime.MaxValue.Ticks + 1L;
        }

        // The longer pattern's occurrence starts at period and the shorter one's starts at period
        // + distance, so each start is checked against its own pattern's RecursUntil.
        if (period.Ticks + distance.Ticks >= DateTime.MinValue.Ticks &&
            period.Ticks + distance.Ticks <= DateTime.MaxValue.Ticks &&
            period.Ticks <= longerEvent.RecursUntil &&
            period.Ticks + distance.Ticks <= shorterEvent.RecursUntil)
        {
            // This counts the remaining occurrences per interval cycle. Dividing by p /
            // IntervalTicks, the number of that pattern's cycles in one period, gives the
            // remaining periods. For example, 10 occurrences of a 2-day pattern with p of 6 days
            // gives 10 / 3 = 3. Six occurrences of a 3-day pattern gives 6 / 2 = 3. The count is
            // then min(3, 3) + 1 = 4, where the +1 includes the first conflict itself.
            long occurrences1 = shorterEventMaxOccurrences / shorterEvent.IntervalsCount;
            long occurrences2 = longerEventMaxOccurrence / longerEvent.IntervalsCount;
            long conflictCount1 = occurrences1 / (p / shorterEvent.IntervalTicks);
            long conflictCount2 = occurrences2 / (p / longerEvent.IntervalTicks);
            long conflictCount = Math.Min(conflictCount1, conflictCount2) + 1;

            conflictingDistance = new ConflictingDistance
            {
                Occurrence1StartTime = period,
                Occurrence2StartTime = period + distance,
                Period = TimeSpan.FromTicks(p),
                ConflictsCount = conflictCount,
            };
        }

        return conflictingDistance != null;
    }

    /// <summary>
    /// This returns the full occurrences of the pattern between start and end, as produced by the
    /// factory's extended calculator.
    /// </summary>
    private IEnumerable<Occurrence2> GetOccurrences(RecurringPattern pattern, DateTime2 start, DateTime2 end)
    {
        return recurrenceFactory.CreateRecurrence(pattern).GetOccurrences(start, end);
    }

    /// <summary>
    /// Gets all recurring distances between two intervals that conflict with each other.
    /// </summary>
    /// <param name="event1">Event in question.</param>
    /// <param name="event2">Event in question.</param>
    /// <param name="endDate">The finite end date at which to stop searching for conflicts.</param>
    public IEnumerable<ConflictingDistance> GetConflictingDistances(RecurringPattern event1, RecurringPattern event2, DateTime2 endDate)
    {
        var startTimeZone1 = event1.GetStartDateTimeZone();
        var startTimeZone2 = event2.GetStartDateTimeZone();
        long offset1 = startTimeZone1.GetUtcOffsetTicks(event1.Start.Ticks);
        long offset2 = startTimeZone2.GetUtcOffsetTicks(event2.Start.Ticks);
        // The difference between the two zones' offsets at the pattern starts is added to both
        // duration checks as extra tolerance.
        long timeZoneOffset = Math.Abs(offset1 - offset2);
        // Searching begins at the later of the two starts, since no overlap can occur earlier.
        var searchStart = event1.Start.Ticks > event2.Start.Ticks ? event1.Start : event2.Start;
        long longerDistance = Math.Max(event1.IntervalTicks, event2.IntervalTicks);
        // When both intervals are equal, event1 becomes the longer event and event2 the shorter
        // one.
        long shorterDistance = longerDistance == event1.IntervalTicks ? event2.IntervalTicks : event1.IntervalTicks;
        var longerEvent = longerDistance == event1.IntervalTicks ? event1 : event2;
        var shorterEvent = longerEvent == event1 ? event2 : event1;
        // This is the number of longer-interval steps before both patterns line up again. For
        // example, with 3-day and 2-day intervals the least common multiple is 6, and 6 / 3 gives
        // 2.
        long recurrenceDistances = (long)(MathUtils.LeastCommonMultiple((ulong)longerDistance, (ulong)shorterDistance) / (ulong)longerDistance);

        // Search for occurrences in the specified time span, generate intervals
        var calculator = new RecurringIntervalCalculator();
        // The interval lists are materialised because the shorter list is enumerated again for
        // every longer interval.
        var longerEventRecurringIntervals = calculator.GetIntervals(longerEvent, searchStart, endDate).Intervals.ToList();
        var shorterEventRecurringIntervals = calculator.GetIntervals(shorterEvent, searchStart, endDate).Intervals.ToList();

        //Loop over intervals from larger first
        foreach (var longerInterval in longerEventRecurringIntervals)
        {
            // This flag lets an exhausted or out-of-range condition in the innermost loop break
            // out of all three loops.
            bool processedAllConflicts = false;
            foreach (var shorterInterval in shorterEventRecurringIntervals)
            {
                var period = longerInterval;

                if (period > (DateTime2)DateTime.MaxValue)
                {
                    continue;
                }

                long i = 0;
                // After recurrenceDistances steps of longerDistance the alignment repeats, so one
                // full period is enough to find every distinct offset.
                while (i < recurrenceDistances)
                {
                    long shorterEventMaxOccurrences = shorterEvent.OccurrencesCount - calculator.GetNearestOccurrenceIndex(shorterEvent, period);

                    // The longer pattern's remaining count is computed by moving the shorter
                    // pattern's Start to the longer pattern's start and then restoring it. Until
                    // it is restored, the caller's pattern object holds a different Start.
                    var timeTemp = shorterEvent.Start;
                    shorterEvent.Start = longerEvent.Start;
                    long longerEventMaxOccurrence = shorterEvent.OccurrencesCount - calculator.GetNearestOccurrenceIndex(shorterEvent, period);
                    shorterEvent.Start = timeTemp;

                    // If either pattern has no occurrences left from this point on, no later
                    // conflict exists, so the whole search ends.
                    if (shorterEventMaxOccurrences <= 0 || longerEventMaxOccurrence <= 0)
                    {
                        processedAllConflicts = true;
                        break;
                    }

                    var distanceToNext = TimeSpan.MaxValue;
                    // This is the offset of period from the shorter pattern's grid. In C#, % keeps
                    // the sign of the dividend. For example, with a 2-day shorter interval, a
                    // period 5 days after shorterInterval gives 1 day, and distanceToNext is then
                    // 1 day. A period 1 day before it gives -1 day.
                    var startsDistance = TimeSpan.FromTicks((period.Ticks - shorterInterval.Ticks) % shorterDistance);
                    if (startsDistance.Ticks >= 0)
                    {
                        try
                        {
                            // TimeSpan subtraction throws OverflowException when the result is out
                            // of range, and that ends the search.
                            distanceToNext = TimeSpan.FromTicks(shorterDistance) - startsDistance;
                        }
                        catch (OverflowException)
                        {
                            processedAllConflicts = true;
                            break;
                        }
                    }
                    else
                    {
                        // For a negative offset, the next shorter occurrence is that far ahead.
                        // Setting startsDistance to MaxValue disables the preceding-occurrence
                        // check below.
                        distanceToNext = -startsDistance;
                        startsDistance = TimeSpan.MaxValue;
                    }

                    // A shorter occurrence began startsDistance before period. It overlaps if its
                    // duration, plus the time zone tolerance, reaches past period, so the distance
                    // is passed as a negative value.
                    if (startsDistance.Ticks < shorterEvent.Duration.Ticks + timeZoneOffset)
                    {
                        if (!TryGetConflictingDistance(period, -startsDistance,
                            recurrenceDistances, longerDistance, shorterEventMaxOccurrences, longerEventMaxOccurrence,
                            shorterInterval, longerInterval, shorterEvent, longerEvent, out ConflictingDistance? conflictDistance))
                        {
                            processedAllConflicts = true;
                            break;
                        }

                        yield return conflictDistance!;
                    }

                    // The next shorter occurrence begins distanceToNext after period. It overlaps
                    // if it starts before the longer occurrence's duration, plus tolerance, has
                    // elapsed.
                    if (distanceToNext.Ticks < longerEvent.Duration.Ticks + timeZoneOffset)
                    {
                        if (!TryGetConflictingDistance(period, distanceToNext, recurrenceDistances, longerDistance, shorterEventMaxOccurrences,
                            longerEventMaxOccurrence, shorterInterval, longerInterval, shorterEvent, longerEvent, out ConflictingDistance? conflictDistance2))
                        {
                            processedAllConflicts = true;
                            break;
                        }

                        yield return conflictDistance2!;
                    }

                    // This stops before advancing period past the DateTime range.
                    if (period.Ticks + longerDistance > DateTime.MaxValue.Ticks)
                    {
                        processedAllConflicts = true;
                        break;
                    }

                    period += TimeSpan.FromTicks(longerDistance);

                    i++;
                }

                if (processedAllConflicts)
                {
                    break;
                }
            }

            if (processedAllConflicts)
            {
                break;
            }
        }

        // Each overridden occurrence of event1 is checked against event2's generated occurrences
        // in its span. Only the first hit is reported, with a count of 1 and no Period, so
        // GetConflicts emits it only once.
        foreach (var occurrence1 in event1.OverriddenOccurrences)
        {
            var occurrence1Conflict = GetOccurrences(event2, occurrence1.Start, occurrence1.End).FirstOrDefault();
            if (occurrence1Conflict != null)
            {
                yield return new ConflictingDistance
                {
                    ConflictsCount = 1,
                    Occurrence1StartTime = occurrence1.Start,
                    Occurrence2StartTime = occurrence1Conflict.Start
                };
            }
        }

        // This mirrors the loop above for event2's overridden occurrences, keeping event1's
        // occurrence as the first side of the result.
        foreach (var occurrence2 in event2.OverriddenOccurrences)
        {
            var occurrence2Conflict = GetOccurrences(event1, occurrence2.Start, occurrence2.End).FirstOrDefault();
            if (occurrence2Conflict != null)
            {
                yield return new ConflictingDistance
                {
                    ConflictsCount = 1,
                    Occurrence1StartTime = occurrence2Conflict.Start,
                    Occurrence2StartTime = occurrence2.Start
                };
            }
        }
    }

    /// <summary>
    /// Gets all conflicts between two intervals.
    /// </summary>
    /// <param name="recurringEvent1">List with all conflicts for table.</param>
    /// <param name="recurringEvent2">List with all conflicts for table.</param>
    public IEnumerable<Conflict> GetConflicts(RecurringPattern recurringEvent1, RecurringPattern recurringEvent2)
    {
        // Without an end date the expansion runs until a pattern's bounds or the DateTime range
        // stop it.
        return GetConflicts(recurringEvent1, recurringEvent2, (DateTime2)DateTime.MaxValue);
    }

    /// <summary>
    /// Gets all conflicts between two intervals until an end date.
    /// </summary>
    /// <param name="recurringEvent1">List with all conflicts for table.</param>
    /// <param name="recurringEvent2">List with all conflicts for table.</param>
    /// <param name="endDate">The finite end date at which to stop searching for conflicts.</param>
    public IEnumerable<Conflict> GetConflicts(RecurringPattern recurringEvent1, RecurringPattern recurringEvent2, DateTime2 endDate)
    {
        var event1StartTimeZone = recurringEvent1.GetStartDateTimeZone();
        var event2StartTimeZone = recurringEvent2.GetStartDateTimeZone();
        long initialOccurrence1Offset = event1StartTimeZone.GetUtcOffsetTicks(recurringEvent1.Start.Ticks);
        long initialOccurrence2Offset = event2StartTimeZone.GetUtcOffsetTicks(recurringEvent2.Start.Ticks);
        // The distances are enumerated lazily. The first pass runs the whole distance search, and
        // later passes reuse the collected list.
        var conflictingDistances = GetConflictingDistances(recurringEvent1, recurringEvent2, endDate);
        var conflictingDistancesList = new List<ConflictingDistance>();

        // intervalIndex is the number of Periods added to each distance's starts in the current
        // pass.
        long intervalIndex = 0;
        long conflictIndex = 0;

        // Each pass yields at most one conflict per remaining distance. The loop ends when every
        // distance has been removed, or when any bound ends the whole enumeration.
        while (true)
        {
            foreach (var conflictingDistance in conflictingDistances)
            {
                // Distances are collected only on the first pass. Later passes iterate a copy of
                // this list.
                if (intervalIndex == 0)
                {
                    conflictingDistancesList.Add(conflictingDistance);
                }

                // An exhausted distance is dropped from the next pass but is still processed in
                // this one.
                if (conflictingDistance.ConflictsCount == 0)
                {
                    conflictingDistancesList.Remove(conflictingDistance);
                }

                long occurrence1StartTicks = 0;
                long occurrence2StartTicks = 0;

                try
                {
                    // Checked arithmetic makes an overflowing start end the enumeration instead of
                    // wrapping around.
                    occurrence1StartTicks = checked(conflictingDistance.Occurrence1StartTime.Ticks + (intervalIndex * conflictingDistance.Period.Ticks));
                    occurrence2StartTicks = checked(conflictingDistance.Occurrence2StartTime.Ticks + (intervalIndex * conflictingDistance.Period.Ticks));

                    // For non-UTC zones, the start is shifted by the change in the zone's offset
                    // since the pattern start. For example, an offset of +1h at the start and +2h
                    // here subtracts one hour.
                    if (event1StartTimeZone.Id != "UTC")
                    {
                        long offsetForThis1 = event1StartTimeZone.GetUtcOffsetTicks(occurrence1StartTicks);
                        occurrence1StartTicks -= offsetForThis1 - initialOccurrence1Offset;
                    }

                    if (event2StartTimeZone.Id != "UTC")
                    {
                        long offsetForThis2 = event2StartTimeZone.GetUtcOffsetTicks(occurrence2StartTicks);
                        occurrence2StartTicks -= offsetForThis2 - initialOccurrence2Offset;
                    }

                    // Any of these bounds ends the whole enumeration, including the distances not
                    // yet reached in this pass.
                    if (occurrence1StartTicks > DateTime.MaxValue.Ticks)
                    {
                        yield break;
                    }

                    if (occurrence2StartTicks > DateTime.MaxValue.Ticks)
                    {
                        yield break;
                    }

                    if (occurrence1StartTicks > recurringEvent1.RecursUntil)
                    {
                        yield break;
                    }

                    if (occurrence2StartTicks > recurringEvent2.RecursUntil)
                    {
                        yield break;
                    }
                }
                catch (OverflowException)
                {
                    yield break;
                }

                // Regular occurrence might be overriden
                if (!recurringEvent1.IsRegularOccurrence(occurrence1StartTicks))
                {
                    conflictingDistance.ConflictsCount--;
                }
                else
                {
                    if (!recurringEvent2.IsRegularOccurrence(occurrence2StartTicks))
                    {
                        conflictingDistance.ConflictsCount--;
                    }
                    else
                    {
                        // This guard stops a distance whose count is already used up from yielding
                        // again on this pass.
                        if (conflictingDistance.ConflictsCount > 0)
                        {
                            conflictingDistance.ConflictsCount--;
                            yield return new Conflict
                            {
                                Occurrence1StartTime = new DateTime2(occurrence1StartTicks),
                                Occurrence2StartTime = new DateTime2(occurrence2StartTicks)
                            };
                        }
                        conflictIndex += 1;
                    }
                }
            }
            if (conflictingDistancesList.Count == 0)
            {
                break;
            }

            intervalIndex += 1;
            // A copy is iterated so that Remove on the list during the next pass does not alter
            // the collection being enumerated, which would make foreach throw.
            conflictingDistances = conflictingDistancesList.ToList();
        }
    }

    /// <summary>
    /// Every occurrence of the pattern returned inside an explicit occurrence's span counts as a
    /// conflict, with the pattern's occurrence as the first side.
    /// </summary>
    public IEnumerable<Conflict> GetConflicts(RecurringPattern pattern, IEnumerable<Occurrence2> occurrences2)
    {
        foreach (var occurrence in occurrences2)
        {
            var occurrence1s = GetOccurrences(pattern, occurrence.Start, occurrence.End);

            foreach (var occurrence1 in occurrence1s)
            {
                yield return new Conflict
                {
                    Occurrence1StartTime = occurrence1.Start,
                    Occurrence2StartTime = occurrence.Start
                };
            }
        }
    }

    /// <summary>
    /// This is the same lookup as above with the sides swapped, so the explicit occurrence is the
    /// first side and the pattern's occurrence the second.
    /// </summary>
    public IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence2> occurrences1, RecurringPattern pattern)
    {
        foreach (var occ1 in occurrences1)
        {
            var occurrences2 = GetOccurrences(pattern, occ1.Start, occ1.End);

            foreach (var occ2 in occurrences2)
            {
                yield return new Conflict
                {
                    Occurrence1StartTime = occ1.Start,
                    Occurrence2StartTime = occ2.Start
                };
            }
        }
    }

    /// <summary>
    /// This is a half-open overlap test, so an occurrence ending exactly when the other starts does
    /// not conflict. occurrences2 is enumerated once per element of occurrences1.
    /// </summary>
    public IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence2> occurrences1, IEnumerable<Occurrence2> occurrences2)
    {
        foreach (var occurrence1 in occurrences1)
        {
            foreach (var occurrence2 in occurrences2)
            {
                if (occurrence1.Start < occurrence2.End && occurrence1.End > occurrence2.Start)
                {
                    yield return new Conflict
                    {
                        Occurrence1StartTime = occurrence1.Start,
                        Occurrence2StartTime = occurrence2.Start
                    };
                }
            }
        }
    }

    /// <summary>
    /// Occurrences overlapping the half-open range are reported with the range start as the second
    /// side.
    /// </summary>
    public IEnumerable<Conflict> GetConflicts(IEnumerable<Occurrence2> occurrences, DateTime2 start, DateTime2 end)
    {
        foreach (var occurrence in occurrences)
        {
            if (occurrence.Start < end && occurrence.End > start)
            {
                yield return new Conflict
                {
                    Occurrence1StartTime = occurrence.Start,
                    Occurrence2StartTime = start
                };
            }
        }
    }

    /// <summary>
    /// No overlap check is done here. Every occurrence that GetOccurrences returns for the range is
    /// reported, with the range start as the second side.
    /// </summary>
    public IEnumerable<Conflict> GetConflicts(RecurringPattern pattern, DateTime2 start, DateTime2 end)
    {
        var occurrences = GetOccurrences(pattern, start, end);

        foreach (var occurrence in occurrences)
        {
            yield return new Conflict
            {
                Occurrence1StartTime = occurrence.Start,
                Occurrence2StartTime = start
            };
        }
    }
}

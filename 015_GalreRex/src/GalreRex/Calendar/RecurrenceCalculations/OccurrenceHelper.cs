/*
 * Inline tests of where an occurrence's start ticks fall against a window from fromTicks
 * (inclusive) to toTicks (exclusive). With reverse set, iteration runs backwards, so "after the
 * last" and "before the first" swap window ends.
 */
using System.Runtime.CompilerServices;

namespace OfficeSuite.Calendar.RecurrenceCalculations;

internal static class OccurrenceHelper
{
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsAfterLastOccurrence(long ticks, long fromTicks, long toTicks, long duration, bool reverse)
    {
        return reverse
            ? IsBeforeFirstOccurrenceAscendingOrder(ticks, fromTicks, duration)
            : IsAfterLastOccurrenceAscendingOrder(ticks, toTicks);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsBeforeFirstOccurrenceAscendingOrder(long ticks, long fromTicks, long duration)
    {
        // With a positive duration an occurrence still counts while it overlaps fromTicks; e.g.
        // start 90, duration 20, from 100 gives 110 > 100, so it is not before.
        return duration > 0 ? ticks + duration <= fromTicks : ticks < fromTicks;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsAfterLastOccurrenceAscendingOrder(long ticks, long toTicks)
    {
        return ticks >= toTicks;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsBeforeFirstOccurrence(long ticks, long fromTicks, long toTicks, long duration, bool reverse)
    {
        return reverse
            ? IsAfterLastOccurrenceAscendingOrder(ticks, toTicks)
            : IsBeforeFirstOccurrenceAscendingOrder(ticks, fromTicks, duration);
    }
}

/*
 * Classifies as multi-day any all-day occurrence, or any occurrence lasting at least one full day,
 * with exactly 24 hours included.
 */
using System;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal static class MultiDayAreaPredicate
    {
        public static bool IsMultiDay(Occurrence occurrence)
            => occurrence.AllDayEvent || occurrence.TimeSpan.Interval.Ticks >= TimeSpan.TicksPerDay;
    }
}

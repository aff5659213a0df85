/*
 * Contract for grouping occurrences into day-view segments keyed by an integer, given the visible
 * area's start time and time height.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

internal interface IDayOccurrenceSegmentsMapProvider
{
    public IReadOnlyDictionary<int, List<DayViewOccurrenceSegment>> GetMap(
        List<Occurrence> occurrences,
        TimeOnly visibleAreaStartTime,
        TimeOnly visibleAreaTimeHeight);
}

/*
 * Splits occurrences into per-day segments for the days view and returns a map from day index to
 * that day's segments. Each day's visible time window is first computed from its date plus the
 * visible start time and height. Every occurrence is then intersected with every day, and each
 * piece is widened to the grid's minimum time interval. A piece is flagged visible when the
 * widened span overlaps that day's window.
 */
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

class DayOccurrenceSegmentsMapProvider : IDayOccurrenceSegmentsMapProvider
{
	private readonly IDaysViewTimeGrid daysViewTimeGrid;

	public DayOccurrenceSegmentsMapProvider(IDaysViewTimeGrid daysViewTimeGrid)
	{
		this.daysViewTimeGrid = daysViewTimeGrid;
	}

	public IReadOnlyDictionary<int, List<DayViewOccurrenceSegment>> GetMap(List<Occurrence> occurrences, TimeOnly visibleAreaStartTime, TimeOnly visibleAreaTimeHeight)
	{
		// Stack-allocated with one entry per shown day.
		Span<DateTimeSpan> daysVisibleTimesSpans = stackalloc DateTimeSpan[daysViewTimeGrid.Days.Count];

		for (int i = 0; i < daysViewTimeGrid.Days.Count; i++)
		{
			var day = daysViewTimeGrid.Days[i];
			// For example, a visible start of 08:00 and a height of 10:00 give a window of 08:00
			// to 18:00 on that day's date.
			var todayViewportTimeStart = day.TimeSpan.Start.Date.Add(visibleAreaStartTime.ToTimeSpan());
			var todayViewportTimeEnd = todayViewportTimeStart.Add(visibleAreaTimeHeight.ToTimeSpan());
			var todayViewportTimeSpan = new DateTimeSpan(todayViewportTimeStart, todayViewportTimeEnd);
			daysVisibleTimesSpans[i] = todayViewportTimeSpan;
		}

		var map = new Dictionary<int, List<DayViewOccurrenceSegment>>();

		// Every day index gets a list, even when no occurrence falls on it, so callers can index
		// any day without a lookup check.
		for (int i = 0; i < daysViewTimeGrid.Days.Count; i++)
		{
			map.Add(i, new List<DayViewOccurrenceSegment>(30));
		}

		foreach (var occurrence in occurrences)
		{
			for (int eachDayInViewport = 0; eachDayInViewport < daysViewTimeGrid.Days.Count; eachDayInViewport++)
			{
				var segmentsInDayList = map[eachDayInViewport];

				// An occurrence spanning several days yields one segment per day it overlaps, each
				// clipped to that day.
				if (DateTimeSpan.Intersection(daysViewTimeGrid.Days[eachDayInViewport].TimeSpan, occurrence.TimeSpan, out var segmentTimeSpan))
				{
					DebugHelper.Assert(segmentTimeSpan.IsMultiDay is false, "It should always be in the same day");

					var segmentId = new OccurrenceSegmentId(occurrence.Id, segmentTimeSpan);
					var arrangeTimeSpan = daysViewTimeGrid.ExpandToMinTimeInterval(segmentTimeSpan);

					var segment = new DayViewOccurrenceSegment(segmentTimeSpan, occurrence, arrangeTimeSpan);
					segmentsInDayList.Add(segment);

					// Visibility uses the widened arrange span, so a very short occurrence just
					// outside the window can still count as visible.
					if (daysVisibleTimesSpans[eachDayInViewport].Intersects(segment.ArrangeTimeSpan))
					{
						segment.IsVisibleInViewport = true;
					}
				}
			}
		}

		return map;
	}
}

/*
 * Builds one highlight span for each displayed day, covering the part of that day that is visible
 * in the time grid. Each span starts at the day's start plus the visible-area start and lasts the
 * visible-area height. Both factories are invoked once per day on every GetTargets call, so the
 * spans follow the current scroll position and size.
 */
using OfficeSuite.Organizer.Common;

using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class DayViewHighlightTargetsProvider : IHighlightTargetsProvider
	{
		private readonly IDaysViewTimeGrid daysViewTimeGrid;
		private readonly Func<TimeOnly> visibleAreaStartFactory;
		private readonly Func<TimeOnly> visibleAreaHeightFactory;

		public DayViewHighlightTargetsProvider(IDaysViewTimeGrid daysViewTimeGrid, Func<TimeOnly> visibleAreaStartFactory, Func<TimeOnly> visibleAreaHeightFactory)
		{
			this.daysViewTimeGrid = daysViewTimeGrid;
			this.visibleAreaStartFactory = visibleAreaStartFactory;
			this.visibleAreaHeightFactory = visibleAreaHeightFactory;
		}

		public IReadOnlyList<DateTimeSpan> GetTargets()
		{
			var highlightTargets = new List<DateTimeSpan>(daysViewTimeGrid.Days.Count);

			for (int i = 0; i < daysViewTimeGrid.Days.Count; i++)
			{
				var day = daysViewTimeGrid.Days[i];

				var start = day.TimeSpan.Start + visibleAreaStartFactory().ToTimeSpan();
				var end = start.Add(visibleAreaHeightFactory().ToTimeSpan());

				var target = new DateTimeSpan(start, end);
				highlightTargets.Add(target);
			}

			return highlightTargets;
		}
	}
}

/*
 * Maps a time span to the rectangle it covers in a grid of weeks (rows) by days (columns). A time
 * service gives each cell's day span, and two layout calculators give pixel offsets and lengths
 * per column and per row. The counts and the calculators are read from delegates on every
 * GetArrangeRect call, so the result follows the grid's current size and layout.
 */
using System;
using OfficeSuite.Organizer.Common;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

using System.Linq;

internal class ArrangeRectProvider : IArrangeRectProvider
{
	private readonly IMonthsViewTimeService monthsViewTimeService;
	private readonly Func<ILayoutCalculations> horizontalLayoutCalculationsFactory;
	private readonly Func<ILayoutCalculations> verticalLayoutCalculationsFactory;
	private readonly Func<int> weeksCountProvider;
	private readonly Func<int> daysPerWeekCountProvider;

	public ArrangeRectProvider(
		IMonthsViewTimeService monthsViewTimeService,
		Func<ILayoutCalculations> horizontalLayoutCalculationsFactory,
		Func<ILayoutCalculations> verticalLayoutCalculationsFactory,
		Func<int> daysPerWeekProvider,
		Func<int> weeksCountProvider)
	{
		this.monthsViewTimeService = monthsViewTimeService;
		this.horizontalLayoutCalculationsFactory = horizontalLayoutCalculationsFactory;
		this.verticalLayoutCalculationsFactory = verticalLayoutCalculationsFactory;
		this.weeksCountProvider = weeksCountProvider;
		this.daysPerWeekCountProvider = daysPerWeekProvider;
	}

	public Rect GetArrangeRect(DateTimeSpan timeSpan)
	{
		ILayoutCalculations horizontalLayoutCalculations = this.horizontalLayoutCalculationsFactory();
		ILayoutCalculations verticalLayoutCalculations = this.verticalLayoutCalculationsFactory();

		// A value of -1 means not found yet. The start cell is the first cell, scanning row by
		// row, whose day span intersects the given span.
		int weekStartIndex = -1;
		int dayStartIndex = -1;
		int dayEndIndex = -1;

		int weeksCount = this.weeksCountProvider();
		int daysPerWeekCount = this.daysPerWeekCountProvider();

		// find starting and ending coordinates (search outside to inside)
		for (int weekIndex = 0;
			weekIndex < weeksCount;
			weekIndex++)
		{
			for (int dayIndex = 0;
				dayIndex < daysPerWeekCount;
				dayIndex++)
			{
				DateTimeSpan currentDisplayedDayTimeSpan = monthsViewTimeService.GetDayTimeSpan(weekIndex, dayIndex);

				if (weekStartIndex == -1 &&
					currentDisplayedDayTimeSpan.Intersects(timeSpan))
				{
					weekStartIndex = weekIndex;
					dayStartIndex = dayIndex;
				}

				// The start cell also passes this check in the same iteration, so a span that
				// touches a single day ends with dayEndIndex equal to dayStartIndex.
				if (weekStartIndex > -1)
				{
					if (!currentDisplayedDayTimeSpan.Intersects(timeSpan))
					{
						// Stops at the first day after the start that does not intersect, so only
						// the contiguous run of days is covered.
						break;
					}
					else
					{
						dayEndIndex = dayIndex;
					}
				}
			} //for (int dayIndex = 0; ... 

			// Only the first week the span touches is measured. A span that runs into the next
			// week yields a rectangle ending at the last day of this week.
			if (weekStartIndex > -1)
			{
				break; // from search for week end.
			}
		} //for (int weekIndex = 0; ...

		if (weekStartIndex == -1)
		{
			return Rect.Empty;
		}

		double x = horizontalLayoutCalculations.GetOffset(dayStartIndex);
		double y = verticalLayoutCalculations.GetOffset(weekStartIndex);
		// Example: start day 2 and end day 4 give a width running from offset(2) to offset(4) +
		// length(4).
		double width = (horizontalLayoutCalculations.GetOffset(dayEndIndex) 
			+ horizontalLayoutCalculations.GetLength(dayEndIndex) - x);
		// The offset cancels against y, so the height is just the length of the starting week.
		double height = (verticalLayoutCalculations.GetOffset(weekStartIndex) 
			+ verticalLayoutCalculations.GetLength(weekStartIndex) - y);

		return new Rect(x, y, width, height);
	}
}

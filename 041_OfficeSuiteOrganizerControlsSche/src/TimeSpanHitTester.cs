/*
 * Maps a point to the day cell under it in a months grid and returns that day's span from the time
 * service, or DateTimeSpan.Null. The layouts and the week and day counts come from factories
 * called on every hit test, so the result follows the current layout. The time service must hold
 * rows for the same counts.
 */
using System;
using System.Windows;
using QuareFen.Wpf.Controls;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class TimeSpanHitTester : TimeSpanHitTestBase
    {
        private readonly IMonthsViewTimeService monthsViewTimeService;
        private readonly Func<ILayoutCalculations> horizontalLayoutCalculationsFactory;
        private readonly Func<ILayoutCalculations> verticalLayoutCalculationsFactory;
        private readonly Func<int> daysPerWeekCountFactory;
        private readonly Func<int> weeksCountFactory;

        public TimeSpanHitTester(
            IMonthsViewTimeService monthsViewTimeService,
            Func<ILayoutCalculations> horizontalLayoutCalculationsFactory,
            Func<ILayoutCalculations> verticalLayoutCalculationsFactory,
            Func<int> daysPerWeekCountFactory,
            Func<int> weeksCountFactory)
        {
            this.monthsViewTimeService = monthsViewTimeService;
            this.horizontalLayoutCalculationsFactory = horizontalLayoutCalculationsFactory;
            this.verticalLayoutCalculationsFactory = verticalLayoutCalculationsFactory;
            this.daysPerWeekCountFactory = daysPerWeekCountFactory;
            this.weeksCountFactory = weeksCountFactory;
        }

        public override DateTimeSpan GetTimeSpanAtPosition(Point point)
        {
            var verticalCalculations = verticalLayoutCalculationsFactory();
            var horizontalCalculations = horizontalLayoutCalculationsFactory();
            var weeksCount = weeksCountFactory();
            var daysPerWeekCount = daysPerWeekCountFactory();
            // Rows are tested first against point.Y, then columns against point.X. The first match
            // in each direction wins, and a row with no matching column lets the search go on to
            // later rows.
            for (int weekIndex = 0; weekIndex < weeksCount; weekIndex++)
            {
                if (IsWithinCellIndex(verticalCalculations, weekIndex, point.Y, weeksCount))
                {
                    for (int dayIndex = 0; dayIndex < daysPerWeekCount; dayIndex++)
                    {
                        if (IsWithinCellIndex(horizontalCalculations, dayIndex, point.X, daysPerWeekCount))
                        {
                            return monthsViewTimeService.GetDayTimeSpan(weekIndex, dayIndex);
                        }
                    }
                }
            }

            // Reached when no week and day pair passes both checks.
            return DateTimeSpan.Null;
        }
    }
}

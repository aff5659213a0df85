/*
 * Maps a point to the time cell under it in two steps. It first finds the day column that contains
 * the X coordinate, then the row within that day that contains Y, and returns that cell's span. If
 * either search fails it returns DateTimeSpan.Null. Both layout factories are invoked on each hit
 * test, so the result follows the current layout.
 */
using OfficeSuite.Organizer.Common;

using System;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class DaysViewTimeSpanHitTester : TimeSpanHitTestBase
    {
        private readonly IDaysViewTimeGrid daysViewTimeGrid;
        private readonly Func<ILayoutCalculations> horizontalLayoutCalculationsFactory;
        private readonly Func<ILayoutCalculations> verticalLayoutCalculationsFactory;

        public DaysViewTimeSpanHitTester(IDaysViewTimeGrid daysViewTimeGrid,
            Func<ILayoutCalculations> horizontalLayoutCalculationsFactory,
            Func<ILayoutCalculations> verticalLayoutCalculationsFactory)
        {
            this.daysViewTimeGrid = daysViewTimeGrid;
            this.horizontalLayoutCalculationsFactory = horizontalLayoutCalculationsFactory;
            this.verticalLayoutCalculationsFactory = verticalLayoutCalculationsFactory;
        }

        public override DateTimeSpan GetTimeSpanAtPosition(Point point)
        {
            // Day.Null and withinDay hold the no-match state; the vertical search runs only after
            // a day column has matched.
            var dayTargetIndex = Day.Null;
            bool withinDay = false;

            var horizontalCalculations = horizontalLayoutCalculationsFactory();

            for (int i = 0; i < daysViewTimeGrid.Days.Count; i++)
            {
                if (IsWithinCellIndex(horizontalCalculations, i, point.X, daysViewTimeGrid.Days.Count))
                {
                    dayTargetIndex = daysViewTimeGrid.Days[i];
                    withinDay = true;
                    break;
                }
            }

            var timeTargetPeriod = DateTimeSpan.Null;

            if (withinDay)
            {
                var verticalCalculations = verticalLayoutCalculationsFactory();

                // Rows are scanned linearly; e.g. with 96 cells per day, a point in the last row
                // checks all 96 before GetCellDateTimeSpan builds the span.
                for (int i = 0; i < daysViewTimeGrid.CellsPerDay; i++)
                {
                    if (IsWithinCellIndex(verticalCalculations, i, point.Y, daysViewTimeGrid.CellsPerDay))
                    {
                        timeTargetPeriod = daysViewTimeGrid.GetCellDateTimeSpan(dayTargetIndex, i);
                        break;
                    }
                }
            }

            return timeTargetPeriod;
        }
    }
}

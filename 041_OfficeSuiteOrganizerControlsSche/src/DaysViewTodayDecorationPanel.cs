/*
 * Places a frame over today's column in the days view. The side borders are always drawn; the
 * bottom border appears only when the visible time range reaches the end of the day.
 */
using System;
using System.Windows;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class DaysViewTodayDecorationPanel : TodayDecorationPanel
    {
        private readonly IDaysViewTimeGrid daysViewTimeGrid;

        public DaysViewTodayDecorationPanel(IDaysViewTimeGrid daysViewTimeGrid)
        {
            this.daysViewTimeGrid = daysViewTimeGrid;
            // Hit testing is turned off so input passes through the decoration to the panels
            // beneath it.
            IsHitTestVisible = false;
        }

        protected override Thickness GetBorderThickness()
        {
            var visibleStart = DaysViewInternalProperties.GetVisibleAreaStart(this);
            var visibleHeight = DaysViewInternalProperties.GetVisibleAreaHeight(this);

            // The sum is compared in ticks, so it must equal TimeOnly.MaxValue exactly to get the
            // bottom edge.
            if ((visibleStart.Ticks + visibleHeight.Ticks) == TimeOnly.MaxValue.Ticks)
            {
                // Visible area reaches the end of the day
                return new Thickness(1, 0, 1, 1);
            }

            return new Thickness(1, 0, 1, 0);
        }

        protected override double AdjustmentValue => 0;

        protected override Rect GetArrangeRect(DateTime today, Size availableSize)
        {
            var index = daysViewTimeGrid.GetDayIndex(today);

            if (index > -1)
            {
                var horizontal = ScheduleViewProperties.GetHorizontalLayoutCalculations(this);
                double left = horizontal.GetOffset(index);
                // The width grows by one snapped device pixel. Rect.Empty is returned when today
                // is not among the displayed days.
                double width = horizontal.GetLength(index) + DevicePixelSnap.SnapValue(1);

                return new Rect(left, 0, width, availableSize.Height);
            }

            return Rect.Empty;
        }
    }
}

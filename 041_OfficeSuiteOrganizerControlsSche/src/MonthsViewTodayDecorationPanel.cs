/*
 * Places and borders the today highlight in a months view. It asks the arrange rect provider where
 * today lies, then widens the rect and, in header mode, stretches it to the full available height.
 */
using System;
using System.Windows;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewTodayDecorationPanel : TodayDecorationPanel
    {
        private readonly MonthsViewMode mode;
        private readonly IArrangeRectProvider arrangeRectProvider;

        public MonthsViewTodayDecorationPanel(MonthsViewMode mode, IArrangeRectProvider arrangeRectProvider)
        {
            this.mode = mode;
            this.arrangeRectProvider = arrangeRectProvider;
        }

        protected override Rect GetArrangeRect(DateTime today, Size availableSize)
        {
            // A zero-length span at today's time is the lookup key. A Rect.Empty result is
            // returned as is, without widening.
            var todayTimeSpan = new DateTimeSpan(today, today);
            var rect = arrangeRectProvider.GetArrangeRect(todayTimeSpan);
            if (rect != Rect.Empty)
            {
                // Fill the spacing between columns
                rect.Width += DevicePixelSnap.SnapValue(1);

                if (mode == MonthsViewMode.DaysViewHeader)
                {
                    rect.Height = availableSize.Height;
                }
            }

            return rect;
        }

        protected override Thickness GetBorderThickness()
        {
            if (mode == MonthsViewMode.DaysViewHeader)
            {
                // Header mode leaves the bottom edge at zero, matching the rect that is stretched
                // to the full available height above.
                return new Thickness(1.0, 1.0, 1.0, 0.0);
            }
            else
            {
                return new Thickness(1.0);
            }
        }
    }
}

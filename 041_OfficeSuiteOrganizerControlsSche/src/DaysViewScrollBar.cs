/*
 * Scroll bar whose value is counted in ticks, so its small and large steps move one minute and one
 * hour of time.
 */
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class DaysViewScrollBar : ScrollBar
    {
        public DaysViewScrollBar()
        {
            Minimum = 0;
            SmallChange = 600000000; // 1 minute
            LargeChange = 36000000000; // 1 hour
            Scroll += TimelineSlider_Scroll;
        }

        /// <summary>
        /// Moves to the middle of the range and hands the new value to ScrollToValue; the previous
        /// and next methods do the same after stepping Value by one unit.
        /// </summary>
        public void ScrollToCenter()
        {
            Value = (Maximum - Minimum) / 2;
            ScrollToValue(Value);
        }

        public void ScrollToPrevious()
        {
            Value -= 1;
            ScrollToValue(Value);
        }

        public void ScrollToNext()
        {
            Value += 1;
            ScrollToValue(Value);
        }

        private void UpdateSlider()
        {
            ViewportSize = (Maximum - Minimum) / 8;
        }

        /// <summary>
        /// User drags and clicks reach ScrollToValue through this handler, after Value has already
        /// been updated.
        /// </summary>
        private void TimelineSlider_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollToValue(Value);
        }

        public void ScrollToValue(double value)
        {
        }
    }
}

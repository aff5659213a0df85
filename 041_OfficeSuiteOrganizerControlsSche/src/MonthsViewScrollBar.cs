/*
 * A scroll bar over a fixed 0 to 104 range with steps of 1 and 5, whose programmatic moves and
 * user drags all end in ScrollToValue with the current Value.
 */
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class MonthsViewScrollBar : ScrollBar
    {
        public MonthsViewScrollBar()
        {
            Minimum = 0;
            Maximum = 104;

            SmallChange = 1;
            LargeChange = 5;

            Scroll += TimelineSlider_Scroll;
        }

        public void ScrollToCenter()
        {
            // With the range 0 to 104 this sets Value to 52.
            Value = (Maximum - Minimum) / 2.0;
            ScrollToValue(Value);
        }

        public void ScrollToPrevious()
        {
            // WPF's RangeBase coerces Value into the range, so stepping past 0 or 104 stays at the
            // limit.
            Value--;
            ScrollToValue(Value);
        }

        public void ScrollToNext()
        {
            Value++;
            ScrollToValue(Value);
        }

        private void UpdateSlider() => ViewportSize = (Maximum - Minimum) / 8.0;

        private void TimelineSlider_Scroll(object sender, ScrollEventArgs e) => ScrollToValue(Value);

        public void ScrollToValue(double value)
        {
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PDF.Controls
{
    using Point = System.Windows.Point;

    /// <summary>
    /// Counts repeated stylus taps that fall within the system double-click time and a small
    /// distance of the first tap.
    /// </summary>
    internal class MultiTapDetector
    {
        public UIElement Element { get; set; }
        public Point Position { get; private set; }
        public int ClickCount { get; private set; }
        int mTimestamp = 0;
        /// <summary>
        /// Returns the double click time in ms
        /// </summary>
        /// <returns>Time in MS</returns>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        static extern uint GetDoubleClickTime();

        public MultiTapDetector(UIElement element)
        {
            this.Element = element;
        }

        /// <summary>
        /// Within both limits the count goes up; otherwise the tap starts a new series and its
        /// position becomes the anchor.
        /// </summary>
        public void Tap(StylusSystemGestureEventArgs e)
        {
            var DOUBLECLICKTIME = GetDoubleClickTime();
            if ((e.Timestamp - mTimestamp <= DOUBLECLICKTIME)  && IsAtSamePosition(e.GetPosition(Element)))
                ClickCount++;
            else
            {
                this.ClickCount = 1;
                this.Position = e.GetPosition(Element);
            }
            // Timing compares with the tap just before, while position is always compared with the
            // first tap of the series.
            mTimestamp = e.Timestamp;
        }

        private bool IsAtSamePosition(Point point)
        {
            // Square tolerance: each axis may move up to 5 units in either direction.
            double RADIUS = 5;
            if (Math.Abs(point.X - Position.X) > RADIUS) 
                return false;
            if (Math.Abs(point.Y - Position.Y) > RADIUS)
                return false;
            return true;
        }
    }
}

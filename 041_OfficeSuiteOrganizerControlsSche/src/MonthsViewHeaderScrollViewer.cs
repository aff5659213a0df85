using QuareFen;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    /// <summary>
    /// A <see cref="ScrollViewer"/> specialized for the month header panel.
    /// Scrolls by discrete rows instead of the default pixel-based behavior.
    /// </summary>
    class MonthsViewHeaderScrollViewer : ScrollViewer
    {
        private ScheduleView? scheduleView;
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Row scrolling applies only when a ScrollContentPresenter supplies the scroll info;
            // otherwise the wheel event stays unhandled and default scrolling runs.
            if (ScrollInfo is ScrollContentPresenter scrollContentPresenter)
            {
                var rowHeight = ScheduleView.DevicePixelSnap.SnapValue(22d);
                // When scrolling up from the bottom with the offset between rows, first realign to
                // a row boundary. For example, rowHeight 22 and offset 100 give 4 * 22 = 88.
                if (e.Delta > 0 && DoubleUtil.AreClose(VerticalOffset, ScrollableHeight) && Math.Abs((VerticalOffset / rowHeight) % 1) > 4.94e-322)
                {
                    // when maximized, and we roll up, snap bottom to the next row (panels only know how to snap to the bottom)
                    scrollContentPresenter.SetVerticalOffset((int)(VerticalOffset / rowHeight) * rowHeight);
                }
                else
                {
                    // Each notch moves exactly one row whatever the Delta size; a positive Delta
                    // (wheel up) lowers the offset.
                    scrollContentPresenter.SetVerticalOffset(VerticalOffset - (rowHeight * Math.Sign(e.Delta)));
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Programmatically scroll so that the given slot index becomes the first
        /// visible row, using the current snapped row height.
        /// </summary>
        public void ScrollToSlotIndex(int index)
        {
            if (index >= 0 &&
                ScrollInfo is ScrollContentPresenter scrollContentPresenter)
            {
                double rowHeight = ScheduleView.DevicePixelSnap.SnapValue(22d);
                scrollContentPresenter.SetVerticalOffset(index * rowHeight);
            }
        }

        /// <summary>
        /// Gets the cached <see cref="ScheduleView"/> instance by searching up the visual tree.
        /// </summary>
        public ScheduleView ScheduleView
        {
            get => scheduleView ??= this.FindParent<ScheduleView>(includingSelf: false);
        }
    }
}

/*
 * Vertical scroll bar that mirrors a bound ScrollViewer in units of whole cells rather than
 * pixels. Assigning BoundScrollViewer hooks both scroll events and binds Maximum, ViewportSize and
 * Visibility to the viewer. Scrolling in the viewer updates Value through the cell conversion, and
 * user scrolls on the bar are rounded to a whole cell and pushed back to the viewer. The cell size
 * is the 22-DIP baseline snapped to device pixels, and every conversion returns 0 until the first
 * measure pass has created the pixel snapper.
 */
using QuareFen;

using OfficeSuite.Framework.Wpf;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    internal class MonthsViewHeaderScrollbar : ScrollBar
    {
        private enum ScrollDirection
        {
            Up,
            Down,
        }

        private class PixelToLinesConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The conversion itself comes from the Func passed as ConverterParameter, so one
                // converter class serves both bindings. ConvertBack throws because both bindings
                // are one-way.
                return ((Func<double, double>)parameter).Invoke((double)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        private const double cellSizeIn100PercentZoom = 22.0;

        private ScrollViewer scrollViewer;
        private DevicePixelSnap devicePixelSnap;
        private DevicePixelSnapSource devicePixelSnapSource;
        /// <summary>
        /// Latest synchronized position, in cells and in DIPs respectively.
        /// </summary>
        private double lastScrollBarValue;
        private double lastScrollViewerValue;

        public ScrollViewer BoundScrollViewer
        {
            get { return scrollViewer; }
            set
            {
                if (scrollViewer != value)
                {
                    if (scrollViewer != null)
                    {
                        // Only the old viewer's handler is detached here; the bar's own Scroll
                        // handler is reset in UpdateBindings.
                        scrollViewer.RemoveHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(BoundScrollChanged));
                    }

                    scrollViewer = value;
                    UpdateBindings();
                }
            }
        }

        private void UpdateBindings()
        {
            // Handlers are attached once per scroll viewer; the previous viewer's handler is
            // removed when a new scroll viewer is assigned.
            RemoveHandler(ScrollBar.ScrollEvent, new ScrollEventHandler(OnScroll));
            AddHandler(ScrollBar.ScrollEvent, new ScrollEventHandler(OnScroll));
            scrollViewer.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(BoundScrollChanged));

            SetBinding(RangeBase.MaximumProperty, new Binding
            {
                Path = new PropertyPath(ScrollViewer.ScrollableHeightProperty),
                Source = scrollViewer,
                Converter = new PixelToLinesConverter(),
                ConverterParameter = new Func<double, double>(ConvertScrollableHeightToScrollMaximum),
                Mode = BindingMode.OneWay
            });

            SetBinding(ScrollBar.ViewportSizeProperty, new Binding
            {
                Path = new PropertyPath(ScrollViewer.ViewportHeightProperty),
                Source = scrollViewer,
                Converter = new PixelToLinesConverter(),
                ConverterParameter = new Func<double, double>(ConvertViewportHeightToViewPortSize),
                Mode = BindingMode.OneWay
            });

            // Follow the Appt view scrollbar visibility
            SetBinding(VisibilityProperty, new Binding
            {
                Path = new PropertyPath(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty),
                Source = scrollViewer,
                Mode = BindingMode.OneWay
            });

            // Auto lets the viewer compute its scroll bar visibility from its content, which the
            // Visibility binding above copies.
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        private double ConvertScrollableHeightToScrollMaximum(double scrollableHeight)
        {
            double scrollMaximum = 0;

            if (devicePixelSnap != null && scrollViewer != null)
            {
                double cellSizeInDips = devicePixelSnap.SnapValue(cellSizeIn100PercentZoom);
                // Reads extent minus viewport from the viewer instead of using the bound value;
                // e.g. 660 − 220 = 440 DIPs over a 22-DIP cell gives a maximum of 20.
                scrollMaximum = (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight) / cellSizeInDips;
            }

            return scrollMaximum;
        }

        private double ConvertViewportHeightToViewPortSize(double viewportHeight)
        {
            double viewportSize = 0;

            if (devicePixelSnap != null)
            {
                double cellSizeInDips = devicePixelSnap.SnapValue(cellSizeIn100PercentZoom);
                // E.g. a 220-DIP viewport over 22-DIP cells gives a viewport size of 10.
                viewportSize = viewportHeight / cellSizeInDips;
            }

            return viewportSize;
        }

        public MonthsViewHeaderScrollbar()
        {
            Orientation = Orientation.Vertical;
            // Steps are counted in cells, so each arrow or page action moves exactly one cell.
            SmallChange = 1;
            LargeChange = 1;
            Minimum = 0;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (devicePixelSnapSource == null)
            {
                devicePixelSnapSource = new DevicePixelSnapSource();
                devicePixelSnap = devicePixelSnapSource.DevicePixelSnap;
            }

            // The DPI scale is refreshed on every measure, so the cell size follows changes in
            // display scale.
            devicePixelSnapSource.SetDpiScaleFrom(this);

            return base.MeasureOverride(constraint);
        }

        public void BoundScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (Orientation == Orientation.Vertical)
            {
                OnBoundScrollChanged(e);
            }
        }

        private void OnBoundScrollChanged(ScrollChangedEventArgs e)
        {
            lastScrollViewerValue = e.VerticalOffset;
            lastScrollBarValue = ConvertScrollViewerValueToScrollBarValue(lastScrollViewerValue);
            // Setting Value in code does not raise ScrollBar.Scroll, so syncing from the viewer
            // does not scroll the viewer again.
            Value = lastScrollBarValue;
        }

        private double ConvertScrollViewerValueToScrollBarValue(double scrollViewerValue)
        {
            double scrollBarValue = 0;

            if (devicePixelSnap != null)
            {
                double cellSizeInDips = devicePixelSnap.SnapValue(cellSizeIn100PercentZoom);
                scrollBarValue = scrollViewerValue / cellSizeInDips;
            }

            return scrollBarValue;
        }

        private double ConvertScrollBarValueToScrollViewerValue(double scrollBarValue)
        {
            double scrollViewerValue = 0;

            if (devicePixelSnap != null)
            {
                double cellSizeInDips = devicePixelSnap.SnapValue(cellSizeIn100PercentZoom);
                scrollViewerValue = scrollBarValue * cellSizeInDips;
            }

            return scrollViewerValue;
        }


        public void OnScroll(object sender, ScrollEventArgs e)
        {
            if (Orientation == Orientation.Vertical)
            {
                OnVerticalScroll(e.NewValue);
            }
        }

        private void OnVerticalScroll(double newValue)
        {
            lastScrollBarValue = NormalizeScrollBarScrollValue(newValue);
            lastScrollViewerValue = ConvertScrollBarValueToScrollViewerValue(lastScrollBarValue);

            // The viewer is scrolled to the rounded cell's pixel offset, and Value is then set to
            // the same rounded value so the thumb lands on whole cells.
            scrollViewer.ScrollToVerticalOffset(lastScrollViewerValue);
            Value = lastScrollBarValue;
        }

        public void ScrollAppointments(double value)
        {
            // Lets callers scroll by a value given in cells, with the same rounding and clamping
            // as a user scroll.
            OnVerticalScroll(value);
        }

        private double NormalizeScrollBarScrollValue(double rawScrollBarValue)
        {
            // Values at or near Maximum clamp to it, so a fractional maximum such as 20.5 stays
            // 20.5 instead of rising to 21. Other values round up, e.g. 3.2 becomes 4.
            if (rawScrollBarValue.GreaterThanOrClose(Maximum))
            {
                return Maximum;
            }

            return Math.Ceiling(rawScrollBarValue);
        }
    }
}

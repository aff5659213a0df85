using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    /// <summary>
    /// The timeline's grid: works out the visible columns (its VisualizationInfo) from the
    /// timeline's settings and its own width, hands them to the timeline, and draws a separator at
    /// the start of each column.
    /// </summary>
    public class TimelineGridPanel : TimePanel
    {
        private VisualizationData lastVisualizationData;
        private double width;

        /// <summary>
        /// Builds the columns again when the settings or the width changed since the last time.
        /// </summary>
        internal void CalculateVisualizationInfo()
        {
            if (Owner?.DateService == null)
            {
                return;
            }

            var data = new VisualizationData(width, Owner.VisiblePeriodStart, Owner.GridCellTimeSpan, Owner.GridColumnWidth,
                Owner.DevicePixelSnap.SnapValue(Owner.GridColumnWidth * Owner.ScaleFactor), Owner.ScaleFactor, Owner.DevicePixelSnap.DpiScale,
                UseLayoutRounding, Owner.DateService);
            if (data != lastVisualizationData)
            {
                lastVisualizationData = data;
                var visualizationInfo = new VisualizationInfo(data);
                Owner.VisualizationInfo = visualizationInfo;
                Owner.InitializeVisibleArea(visualizationInfo.GridColumnInfos.Count);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            availableSize = Utils.EnsureNoInfinity(availableSize);
            width = availableSize.Width;
            CalculateVisualizationInfo();

            var visualizationInfo = Owner?.VisualizationInfo;
            if (visualizationInfo != null)
            {
                arrangeInfos = new List<ArrangeInfo>();
                var reusableSeparators = new ReusableContainerManager<string, GridSeparator>();
                foreach (var separator in InternalChildren.OfType<GridSeparator>())
                {
                    reusableSeparators.Add(string.Empty, separator);
                }

                unusedContainers = new List<FrameworkElement>();
                ReuseContainersForGridColumnInfos(visualizationInfo.GridColumnInfos, reusableSeparators, availableSize, ci => string.Empty,
                    (separator, size, ci) => separator.Measure(size));
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (arrangeInfos != null)
            {
                double lineWidth = Owner.DevicePixelSnap.SnapValue(1);
                foreach (var child in unusedContainers)
                {
                    child.Arrange(new Rect());
                }

                foreach (var arrangeInfo in arrangeInfos)
                {
                    arrangeInfo.Control.Arrange(new Rect(arrangeInfo.GridColumnInfo.Offset, 0, lineWidth, finalSize.Height));
                }
            }

            return finalSize;
        }
    }

    /// <summary>
    /// Base of the timeline's panels that show periods, each in a DateTimePeriodControl placed over
    /// the columns that the period covers.
    /// </summary>
    public abstract class TimelinePeriodsPanel : TimePanel
    {
        private readonly List<(FrameworkElement Control, DateTimePeriod Period)> shown = new List<(FrameworkElement, DateTimePeriod)>();

        protected abstract IEnumerable<DateTimePeriod> GetPeriods();

        protected virtual FrameworkElement CreateContainer(DateTimePeriod period)
        {
            return new DateTimePeriodControl();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            availableSize = Utils.EnsureNoInfinity(availableSize);
            InternalChildren.Clear();
            shown.Clear();
            if (Owner?.VisualizationInfo != null)
            {
                foreach (var period in GetPeriods())
                {
                    var container = CreateContainer(period);
                    if (container is DateTimePeriodControl periodControl)
                    {
                        periodControl.DateTimePeriod = period;
                        periodControl.DataContext = period;
                    }

                    InternalChildren.Add(container);
                    container.Measure(availableSize);
                    shown.Add((container, period));
                }
            }

            return availableSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var visualizationInfo = Owner?.VisualizationInfo;
            foreach (var (control, period) in shown)
            {
                control.Arrange(visualizationInfo == null ? new Rect() : CalculateArrangeRect(period, visualizationInfo, finalSize));
            }

            return finalSize;
        }
    }

    /// <summary>
    /// The timeline's selected period.
    /// </summary>
    public class TimelineSelectionPanel : TimelinePeriodsPanel
    {
        protected override IEnumerable<DateTimePeriod> GetPeriods()
        {
            var selection = Owner.SelectionPeriod;
            if (selection != null)
            {
                yield return new DateTimePeriod(selection.Start, selection.End);
            }
        }
    }

    /// <summary>
    /// The current time, as a line across the timeline.
    /// </summary>
    public class TimelineCurrentTimePanel : TimelinePeriodsPanel
    {
        protected override IEnumerable<DateTimePeriod> GetPeriods()
        {
            var now = DateTime.Now;
            yield return new DateTimePeriod(now, now.AddTicks(1));
        }

        protected override FrameworkElement CreateContainer(DateTimePeriod period)
        {
            return new CurrentTimeBorder { MinWidth = Owner.DevicePixelSnap.SnapValue(1) };
        }
    }

    /// <summary>
    /// The periods of one account of the timeline (its data context, one of the timeline's items): busy, tentative
    /// and the like, as the timeline's TimelinePeriods give them for that account.
    /// </summary>
    public class TimelineItemPanel : TimelinePeriodsPanel
    {
        protected override IEnumerable<DateTimePeriod> GetPeriods()
        {
            return Owner.TimelinePeriods?.FirstOrDefault(data => Equals(data.Account, DataContext))?.TimelinePeriods
                ?? Enumerable.Empty<DateTimePeriod>();
        }
    }
}

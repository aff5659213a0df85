/*
 * Lays out thin separators at each day boundary of the timeline. Measure pools the existing
 * DaySeparator children under one shared key, so any separator can serve any column. It then hands
 * the grid columns that begin a workday, excluding the one at offset 0, to the inherited reuse
 * routine. Arrange hides the leftover containers and places each used separator at its column's
 * offset.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using QuareFen.Diagnostics;

namespace OfficeSuite.Calendar.Controls.Timeline
{
    public class DaySeparatorPanel : TimePanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            availableSize = Utils.EnsureNoInfinity(availableSize);

            // Measure
            VisualizationInfo visInfo = Owner.VisualizationInfo;
            // Without visualization info nothing is rebuilt, and arrangeInfos keeps its earlier
            // value.
            if (visInfo != null)
            {
                arrangeInfos = new List<ArrangeInfo>();

                var reusableDaySeparators = new ReusableContainerManager<string, DaySeparator>();
                foreach (var daySeparator in InternalChildren.OfType<DaySeparator>())
                {
                    reusableDaySeparators.Add(string.Empty, daySeparator);
                }

                unusedContainers = new List<FrameworkElement>();

                // for day change separators except the one at the beginning.
                ReuseContainersForGridColumnInfos(
                    from ci in visInfo.GridColumnInfos
                    where ci.DateTimePeriod.Start.TimeOfDay == Owner.DateService.WorkdayStart && !(ci.Offset == 0)
                    select ci,
                    reusableDaySeparators,
                    availableSize,
                    ci => string.Empty,
                    PrepareDaySeparatorContainer);
            }

            return availableSize;
        }

        private void PrepareDaySeparatorContainer(DaySeparator daySeparator, Size availableSize, GridColumnInfo columnInfo)
        {
            // Separators show no data, so the context is cleared before measuring.
            daySeparator.DataContext = null;
            daySeparator.Measure(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (arrangeInfos != null)
            {
                double width = Owner.DevicePixelSnap.SnapValue(1);
                foreach (var child in unusedContainers)
                {
                    // An empty Rect gives an unused separator zero size at the origin.
                    child.Arrange(new Rect());
                }

                foreach (var arrangeInfo in arrangeInfos)
                {
                    // Produces a strip five snapped pixels wide that starts two pixels left of the
                    // offset, so with a 1-pixel snap it covers offset - 2 to offset + 3.
                    arrangeInfo.Control.Arrange(new Rect(
                        arrangeInfo.GridColumnInfo.Offset - (width * 2f), 0, width * 5, finalSize.Height));
                }
            }

            return finalSize;
        }
    }
}

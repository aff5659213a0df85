/*
 * Base for panels that place children on a timeline by turning date periods into pixel rectangles.
 * CalculateArrangeRect finds the columns of a VisualizationInfo that hold a period's start and
 * end. It converts each into an x-offset through CalculateOffsetFromGridColumnStart, and lets
 * periods running off either edge spill a fixed amount past it. ReuseContainersForGridColumnInfos
 * hands out child elements per column, recording them in arrangeInfos and leftovers in
 * unusedContainers; derived classes must create both lists before calling it. Owner supplies the
 * DateService and device pixel snapping, so the panel has to sit inside a Timeline.
 */
using OfficeSuite.Framework.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Calendar.Controls.Timeline;

public abstract class TimePanel : Panel
{
    /// <summary>
    /// Column-to-container pairs built up during reuse; appended to but not cleared here.
    /// </summary>
    protected List<ArrangeInfo> arrangeInfos;
    /// <summary>
    /// Containers the manager still held after reuse; appended to but not cleared here.
    /// </summary>
    protected List<FrameworkElement> unusedContainers;
    
    private Timeline owner;
    /// <summary>
    /// Pixels by which an element whose period runs past either edge of the visible range is pushed
    /// beyond that edge.
    /// </summary>
    private const double outsideVisiblePeriodArrangeOffset = 10;

    public Timeline Owner
    {
        get
        {
            // Found by walking the parent chain on first use and cached; a null result is looked
            // up again on the next access.
            owner ??= this.FindParent<Timeline>();
            return owner;
        }
    }

    public TimePanel()
    {
        Loaded += TimePanel_Loaded;
    }

    private void TimePanel_Loaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Returns a full-height rect from the period's start pixel to its end pixel. Example without
    /// layout rounding: columns at offsets 60 and 90, each one hour and 30 pixels wide; 30 minutes
    /// into the first to 15 minutes into the second gives x = 60 + 15 = 75 and width 90 + 7.5 − 75
    /// = 22.5.
    /// </summary>
    protected Rect CalculateArrangeRect(DateTimePeriod dateTimePeriod, VisualizationInfo visualizationInfo, Size size, bool snap = true)
    {
        // The normalized period, not the one passed in, drives every lookup and offset below.
        dateTimePeriod = Owner.DateService.NormalizePeriod(dateTimePeriod);

        var startPosition = visualizationInfo.FindContainingGridColumn(dateTimePeriod.Start, out var startContainingGridColumn);
        GridColumnInfo endContainingGridColumn = null;
        GridColumnPosition endPosition = GridColumnPosition.None;
        // An end inside the start's column needs no second search.
        if (startContainingGridColumn?.DateTimePeriod.Contains(dateTimePeriod.End) == true)
        {
            endPosition = GridColumnPosition.InsideVisiblePeriod;
            endContainingGridColumn = startContainingGridColumn;
        }
        else
        {
            endPosition = visualizationInfo.FindContainingGridColumn(dateTimePeriod.End, out endContainingGridColumn);
        }
        double startOffset = 0;
        if (startPosition == GridColumnPosition.InsideVisiblePeriod)
        {
            startOffset = startContainingGridColumn.Offset + CalculateOffsetFromGridColumnStart(dateTimePeriod.Start, startContainingGridColumn, visualizationInfo.PixelsPerTick, visualizationInfo.UseLayoutRounding);
        }
        else if (startPosition == GridColumnPosition.AfterVisiblePeriod)
        {
            // A start after the visible range pins x at 0; with the end also after it, width stays
            // 0.
            startOffset = 0;
        }
        else if (startPosition == GridColumnPosition.BeforeVisiblePeriod)
        {
            // A start before the visible range begins 10 pixels left of the panel, snapped to
            // device pixels when snap is set.
            startOffset = snap ? -Owner.DevicePixelSnap.SnapValue(outsideVisiblePeriodArrangeOffset) : -outsideVisiblePeriodArrangeOffset;
        }
        else
        {
            // None or any other unhandled position throws, here and for the end below.
            throw new InvalidOperationException();
        }

        double width = 0;
        if (endPosition == GridColumnPosition.InsideVisiblePeriod)
        {
            width = (endContainingGridColumn.Offset + CalculateOffsetFromGridColumnStart(dateTimePeriod.End, endContainingGridColumn, visualizationInfo.PixelsPerTick, visualizationInfo.UseLayoutRounding))
                - startOffset;
        }
        else if (endPosition == GridColumnPosition.AfterVisiblePeriod)
        {
            if (startPosition != GridColumnPosition.AfterVisiblePeriod)
            {
                // Runs to the right edge plus 10 pixels, measured from startOffset; e.g.
                // size.Width 200 and startOffset −10 give width 220.
                width = size.Width + (snap ? Owner.DevicePixelSnap.SnapValue(outsideVisiblePeriodArrangeOffset) : outsideVisiblePeriodArrangeOffset) - startOffset;
            }
        }
        else if (endPosition == GridColumnPosition.BeforeVisiblePeriod)
        {
            // An end before the view is only valid when the start is before it too; width then
            // stays 0.
            if (startPosition != GridColumnPosition.BeforeVisiblePeriod)
            {
                throw new InvalidOperationException("start cannot be after end");
            }
        }
        else
        {
            throw new InvalidOperationException();
        }

        // WPF Rect rejects negative widths, so width is clamped to 0.
        return new Rect(startOffset, 0, Math.Max(0, width), size.Height);
    }

    /// <summary>
    /// Ticks since the column's start times pixelsPerTick; e.g. 18,000,000,000 ticks (30 minutes)
    /// at 1e-9 gives 18 pixels. Snapped to device pixels only under layout rounding.
    /// </summary>
    protected double CalculateOffsetFromGridColumnStart(DateTime dateTime, GridColumnInfo gridColumnInfo, double pixelsPerTick, bool useLayoutRounding)
    {
        var ticks = dateTime.Ticks - gridColumnInfo.DateTimePeriod.Start.Ticks;
        double result = pixelsPerTick * ticks;

        if (!useLayoutRounding)
        {
            return result;
        }
        else
        {
            return Owner.DevicePixelSnap.SnapValue(result);
        }
    }

    /// <summary>
    /// Keyed pass first: a column whose key matches a held container gets it back without
    /// prepareContainer. Leftover columns then take any remaining container, or a new T added to
    /// InternalChildren, and are prepared. Whatever the manager still holds afterwards goes to
    /// unusedContainers.
    /// </summary>
    protected void ReuseContainersForGridColumnInfos<T, TKey>(IEnumerable<GridColumnInfo> gridColumnInfos, ReusableContainerManager<TKey, T> reusableContainerManager, Size availableSize, Func<GridColumnInfo, TKey> keyProvider, Action<T, Size, GridColumnInfo> prepareContainer)
        where T : FrameworkElement, new()
    {
        List<GridColumnInfo> missing = null;

        foreach (var gridColumnInfo in gridColumnInfos)
        {
            TKey key = keyProvider.Invoke(gridColumnInfo);
            if (reusableContainerManager.TryTakeContainer(key, out var container))
            {
                arrangeInfos.Add(new ArrangeInfo
                {
                    Control = container,
                    GridColumnInfo = gridColumnInfo
                });
            }
            else
            {
                missing ??= [];
                missing.Add(gridColumnInfo);
            }
        }

        // Runs only after every keyed lookup, so keyed matches get first claim before any
        // container is handed out as a spare.
        if (missing != null)
        {
            foreach (var gridColumnInfo in missing)
            {
                if (!reusableContainerManager.TryTakeNext(out var container))
                {
                    container = new T();
                    InternalChildren.Add(container);
                }
                prepareContainer.Invoke(container, availableSize, gridColumnInfo);

                arrangeInfos.Add(new ArrangeInfo
                {
                    Control = container, 
                    GridColumnInfo = gridColumnInfo
                });
            }
        }
        unusedContainers.AddRange(reusableContainerManager.Values);
    }
}

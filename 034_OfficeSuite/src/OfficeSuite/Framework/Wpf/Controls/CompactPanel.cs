/*
 * Lays children out in one row or column and picks a display mode for the children not marked with
 * the dynamic-size property: expanded if their expanded sizes fit beside the dynamic children,
 * otherwise compact. MeasureOverride measures the dynamic children, asks CanExpandChildren whether
 * the cached expanded sizes fit the space left, switches modes and re-measures, then gives the
 * dynamic children whatever main-axis space remains. ArrangeOverride stacks children from the
 * start edge and packs Right or Bottom aligned ones from the far edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QuareFen;

namespace OfficeSuite.Framework.Wpf.Controls;

public class CompactPanel : Panel
{
    public Orientation Orientation { get; set; }

    /// <summary>
    /// Holds each compact child's expanded desired size. It is filled the first time a child is
    /// checked and refreshed on each switch to expanded mode, so the fit check can run without
    /// re-measuring children that are currently compact.
    /// </summary>
    public Dictionary<FrameworkElement, Size> expandedChildrenSizeMap = new Dictionary<FrameworkElement, Size>();

    private static DevicePixelSnapping pixelSnapping = new DevicePixelSnapping();

    private IEnumerable<FrameworkElement> CompactChildren
        => Children.OfType<FrameworkElement>().Where(c => !CompactControlProperties.GetDynamicSize(c));

    private IEnumerable<FrameworkElement> DynamicChildren
        => Children.OfType<FrameworkElement>().Where(CompactControlProperties.GetDynamicSize);

    /// <summary>
    /// Returns true when the visible compact children, at expanded size, fit end to end in the
    /// main-axis space left after the dynamic children's desired sizes. Example: width 300 with
    /// dynamic children 100 wide leaves 200. Expanded widths 80 and 90 reach 170 and fit, but a
    /// third child of 50 reaches 220, so the result is false. highestChildSize covers only the
    /// children checked before that stop.
    /// </summary>
    private bool CanExpandChildren(Size availableSize, out double highestChildSize)
    {
        bool canExpand = true;
        double pos = 0;
        highestChildSize = 0;

        double maxSize;
        if (Orientation == Orientation.Horizontal)
        {
            maxSize = pixelSnapping.SnapValue(availableSize.Width);
            maxSize -= DynamicChildren.Sum(c => c.DesiredSize.Width);
        }
        else
        {
            maxSize = pixelSnapping.SnapValue(availableSize.Height);
            maxSize -= DynamicChildren.Sum(c => c.DesiredSize.Height);
        }

        foreach (FrameworkElement child in CompactChildren
            .OfType<FrameworkElement>()
            .Where(c => c.Visibility == Visibility.Visible))
        {
            Size size;
            if (!expandedChildrenSizeMap.TryGetValue(child, out size))
            {
                // With no cached size, the child is switched to expanded and measured once to
                // learn its expanded size, even if the panel then settles on compact.
                CompactControlProperties.SetDisplayMode(child, DisplayMode.Expanded);
                child.Measure(availableSize);

                expandedChildrenSizeMap.Add(child, new Size(child.DesiredSize.Width, child.DesiredSize.Height));

                size = child.DesiredSize;
            }

            double newSize;
            if (Orientation == Orientation.Horizontal)
            {
                newSize = pixelSnapping.SnapValue(size.Width);
                highestChildSize = pixelSnapping.SnapValue(Math.Max(highestChildSize, size.Height));
            }
            else
            {
                newSize = pixelSnapping.SnapValue(size.Height);
                highestChildSize = pixelSnapping.SnapValue(Math.Max(highestChildSize, size.Width));
            }

            if (DoubleUtil.LessThanOrClose(pos + newSize, maxSize))
            {
                pos += newSize;
            }
            else
            {
                canExpand = false;
                break;
            }
        }

        return canExpand;
    }

    private void SetDisplayModeToCompact(Size availableSize)
    {
        foreach (FrameworkElement child in CompactChildren.OfType<FrameworkElement>())
        {
            if (CompactControlProperties.GetDisplayMode(child) != DisplayMode.Compact)
            {
                CompactControlProperties.SetDisplayMode(child, DisplayMode.Compact);
            }

            // Children are measured every time, not only when their mode changes, so DesiredSize
            // is current for the totals in MeasureOverride.
            child.Measure(availableSize);
        }
    }

    private void SetDisplayModeToExpanded(Size availableSize)
    {
        foreach (FrameworkElement child in CompactChildren.OfType<FrameworkElement>())
        {
            if (CompactControlProperties.GetDisplayMode(child) != DisplayMode.Expanded)
            {
                CompactControlProperties.SetDisplayMode(child, DisplayMode.Expanded);
            }

            child.Measure(availableSize);
            // Stores the size just measured in expanded mode, so the second fit check in
            // MeasureOverride works from real sizes.
            expandedChildrenSizeMap[child] = new Size(child.DesiredSize.Width, child.DesiredSize.Height);
        }
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        double highestChildSize;

        // Dynamic children are measured first with the whole space, because their desired sizes
        // are subtracted from what the fit check allows.
        foreach (FrameworkElement child in DynamicChildren)
        {
            child.Measure(availableSize);
        }

        if (CanExpandChildren(availableSize, out highestChildSize))
        {
            SetDisplayModeToExpanded(availableSize);
            // Checks again with the freshly measured expanded sizes, since cached ones can be from
            // an earlier measure; if they no longer fit, the panel falls back to compact.
            if (!CanExpandChildren(availableSize, out highestChildSize))
            {
                SetDisplayModeToCompact(availableSize);
            }
        }
        else
        {
            SetDisplayModeToCompact(availableSize);
        }

        Size size = new Size();

        if (Orientation == Orientation.Horizontal)
        {
            double width = CompactChildren.OfType<FrameworkElement>().Sum(s => s.DesiredSize.Width);

            foreach (FrameworkElement child in DynamicChildren)
            {
                // Each dynamic child gets only what the compact children and earlier dynamic
                // children left; once that is negative it is measured at zero and adds nothing to
                // the totals.
                double newAvailableWidth = availableSize.Width - width;

                if (DoubleUtil.LessThan(newAvailableWidth, 0))
                {
                    child.Measure(new Size(0, 0));
                }
                else
                {
                    child.Measure(new Size(newAvailableWidth, availableSize.Height));

                    width += child.DesiredSize.Width;
                    highestChildSize = Math.Max(highestChildSize, child.DesiredSize.Height);
                }
            }

            size = new Size(width, highestChildSize);
        }
        else
        {
            double height = CompactChildren.OfType<FrameworkElement>().Sum(s => s.DesiredSize.Height);

            foreach (FrameworkElement child in DynamicChildren)
            {
                double newAvailableHeight = availableSize.Height - height;

                if (DoubleUtil.LessThan(newAvailableHeight, 0))
                {
                    child.Measure(new Size(0, 0));
                }
                else
                {
                    child.Measure(new Size(availableSize.Width, newAvailableHeight));

                    height += child.DesiredSize.Height;
                    highestChildSize = Math.Max(highestChildSize, child.DesiredSize.Width);
                }
            }

            size = new Size(highestChildSize, height);
        }

        return size;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double position = 0;

        if (Orientation == Orientation.Horizontal)
        {
            double columnWidth = finalSize.Width;

            // Children not aligned Right go left to right at their desired widths, each spanning
            // the full height.
            var columns = Children.OfType<FrameworkElement>().Where(c => c.HorizontalAlignment != HorizontalAlignment.Right);
            // Right-aligned children are taken last-first. Each gets the slot from the left edge
            // to the current right limit and relies on its Right alignment to sit at that limit,
            // then the limit moves left by its width. Example: width 400, A then B with widths 50
            // and 60: B sits at 340 to 400, then A at 290 to 340.
            var rightColumns = Children.OfType<FrameworkElement>().Except(columns).Reverse();

            foreach (FrameworkElement column in columns)
            {
                column.Arrange(new Rect(position, 0, column.DesiredSize.Width, finalSize.Height));
                position += pixelSnapping.SnapValue(column.DesiredSize.Width);
            }

            foreach (FrameworkElement column in rightColumns)
            {
                column.Arrange(new Rect(0, 0, columnWidth, finalSize.Height));
                columnWidth -= column.DesiredSize.Width;
            }
        }
        else
        {
            double columnWidth = finalSize.Height;

            var columns = Children.OfType<FrameworkElement>().Where(c => c.VerticalAlignment != VerticalAlignment.Bottom);
            var rightColumns = Children.OfType<FrameworkElement>().Except(columns).Reverse();

            foreach (FrameworkElement column in columns)
            {
                column.Arrange(new Rect(0, position, finalSize.Width, column.DesiredSize.Height));
                position += pixelSnapping.SnapValue(column.DesiredSize.Height);
            }

            foreach (FrameworkElement column in rightColumns)
            {
                column.Arrange(new Rect(0, 0, finalSize.Width, columnWidth));
                columnWidth -= column.DesiredSize.Height;
            }
        }

        return base.ArrangeOverride(finalSize);
    }

    /// <summary>
    /// SnapValue returns its input unchanged, so every snapping call here passes values through as
    /// they are.
    /// </summary>
    private class DevicePixelSnapping
    {
        public double SnapValue(double d) => d;
    }
}

/*
 * Sizes a single FrameworkElement child to fill the available space on each axis. On an axis where
 * the child has a finite MaxWidth or MaxHeight, that maximum plus the margins caps the size. The
 * child is then pinned to a corner chosen by Alignment, and its offsets are rounded to the current
 * DPI. The DPI is read at construction and updated whenever it changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OfficeSuite.Framework.Wpf.Panels;

public class StretchDecorator : Decorator
{
    /// <summary>
    /// Scale used to round the right and bottom offsets; OnDpiChanged keeps it current.
    /// </summary>
    private DpiScale dpiScale;

    public StretchDecorator()
    {
        this.dpiScale = VisualTreeHelper.GetDpi(this);
    }

    protected override void OnDpiChanged(DpiScale oldDpi, DpiScale newDpi)
    {
        this.dpiScale = newDpi;
    }

    public StretchDecoratorAlignment Alignment { get; set; }

    /// <summary>
    /// An infinite available size keeps the child's desired size on that axis; e.g. MaxWidth 100
    /// with margins 5 and 5 and 300 available gives 110, while no MaxWidth with 300 available gives
    /// 300.
    /// </summary>
    private Size GetChildStrechedSize(FrameworkElement child, Size availableSize)
    {
        var width = child.DesiredSize.Width;
        if (child.MaxWidth != Double.PositiveInfinity)
        {
            width = Math.Min(availableSize.Width, child.MaxWidth + child.Margin.Left + child.Margin.Right);
        }
        else if(availableSize.Width != Double.PositiveInfinity)
        {
            width = availableSize.Width;
        }

        var height = child.DesiredSize.Height;
        if (child.MaxHeight != Double.PositiveInfinity)
        {
            height = Math.Min(availableSize.Height, child.MaxHeight + child.Margin.Top + child.Margin.Bottom);
        }
        else if (availableSize.Height != Double.PositiveInfinity)
        {
            height = availableSize.Height;
        }

        return new Size(width, height);
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        var desired = new Size();
        if (this.Child is FrameworkElement child)
        {
            child.Measure(availableSize);
            desired = this.GetChildStrechedSize(child, availableSize);
        }

        // With no FrameworkElement child, the decorator desires zero size.
        return desired;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (this.Child is FrameworkElement child)
        {
            var childSize = this.GetChildStrechedSize(child, finalSize);
            var childLocation = new Point(0, 0);

            if (this.Alignment == StretchDecoratorAlignment.BottomRight ||
                this.Alignment == StretchDecoratorAlignment.TopRight)
            {
                // Right alignments shift the child so its right edge meets the decorator's right
                // edge.
                childLocation.X = LayoutUtil.RoundLayoutValue(finalSize.Width - childSize.Width, this.dpiScale.DpiScaleX);
            }

            if (this.Alignment == StretchDecoratorAlignment.BottomLeft ||
                this.Alignment == StretchDecoratorAlignment.BottomRight)
            {
                // Top alignments keep Y at zero, so only the bottom alignments offset the child
                // downward.
                childLocation.Y = LayoutUtil.RoundLayoutValue(finalSize.Height - childSize.Height, this.dpiScale.DpiScaleY);
            }

            child.Arrange(new Rect(childLocation, childSize));
        }

        return finalSize;
    }
}

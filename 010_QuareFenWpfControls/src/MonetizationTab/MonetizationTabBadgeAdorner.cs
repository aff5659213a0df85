/*
 * Adorner that draws a single badge element beside its adorned element. The badge is measured
 * against the given constraint, then arranged to the left of the adorned element's left edge. It
 * is centred vertically and shifted by OffsetX and OffsetY.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.MonetizationTab;

public class MonetizationTabBadgeAdorner : Adorner
{
    private UIElement content;

    public MonetizationTabBadgeAdorner(UIElement adornedElement, FrameworkElement content) : base(adornedElement)
    {
        this.content = content;

        // Hit testing is off, so the badge does not intercept mouse input meant for elements
        // beneath it.
        IsHitTestVisible = false;
        AddVisualChild(this.content);
    }

    protected override int VisualChildrenCount => 1;

    public double OffsetX { get; set; }

    public double OffsetY { get; set; }

    protected override Visual GetVisualChild(int index)
    {
        ArgumentOutOfRangeException.ThrowIfNotEqual(index, 0);

        return content;
    }

    protected override Size MeasureOverride(Size constraint)
    {
        content.Measure(constraint);
        return content.DesiredSize;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Example: a 20×10 badge on a 30-high element with zero offsets lands at (-20, 10), its
        // right edge touching the element's left edge.
        double x = -content.DesiredSize.Width + OffsetX;
        double y = (AdornedElement.RenderSize.Height - content.DesiredSize.Height) / 2 + OffsetY;
        content.Arrange(new Rect(new Point(x, y), content.DesiredSize));

        return finalSize;
    }
}

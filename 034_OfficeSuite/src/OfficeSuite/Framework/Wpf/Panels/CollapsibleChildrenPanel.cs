/*
 * Places FrameworkElement children left to right at full panel height and hides any child that
 * does not fit by arranging it into an empty rect.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Framework.Wpf.Panels;

public class CollapsibleChildrenPanel : Panel
{
    public Orientation Orientation { get; set; }
    protected override Size MeasureOverride(Size availableSize)
    {
        double maxHeight = 0;
        foreach (var fe in this.Children.OfType<FrameworkElement>())
        {
            fe.Measure(availableSize);
            maxHeight = Math.Max(maxHeight, fe.DesiredSize.Height);
        }

        // Reports the full available width rather than the children's total, and the tallest
        // child's height.
        return new Size(availableSize.Width, maxHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        double offset = 0;

        foreach (var fe in this.Children.OfType<FrameworkElement>())
        {
            // The comparison is strict: at width 100, children of 60 and 40 leave the 40 hidden,
            // because 100 is not below 100.
            if (offset + fe.DesiredSize.Width < finalSize.Width)
            {
                fe.Arrange(new Rect(offset, 0, fe.DesiredSize.Width, finalSize.Height));
                offset += fe.DesiredSize.Width;
            }
            else
            {
                // Offset is unchanged here, so a later, narrower child may still fit.
                fe.Arrange(new Rect());
            }
        }

        return base.ArrangeOverride(finalSize);
    }
}

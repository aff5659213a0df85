/*
 * Draws a given element beside an adorned control. The element is kept as the adorner's only
 * visual child and measured at its own desired size. It is then arranged to sit left of the
 * control and centred vertically.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace MiraLor.Controls.Adorners;

public class PageIndicatorThumbAdorner : Adorner
{
    private readonly VisualCollection visualChildren;

    public PageIndicatorThumbAdorner(UIElement adornedElement, FrameworkElement visualAdorner)
        : base(adornedElement)
    {
        visualChildren = new VisualCollection(this) { visualAdorner };
    }


    protected override int VisualChildrenCount
    {
        get { return visualChildren.Count; }
    }

    protected override Size MeasureOverride(Size constraint)
    {
        // Returns the largest desired width and height among the children; with one child that is
        // simply its desired size.
        var ret = new Size(0, 0);

        foreach (UIElement uiElement in visualChildren)
        {
            uiElement.Measure(constraint);

            if (uiElement.DesiredSize.Width > ret.Width)
            {
                ret.Width = uiElement.DesiredSize.Width;
            }
            if (uiElement.DesiredSize.Height > ret.Height)
            {
                ret.Height = uiElement.DesiredSize.Height;
            }
        }

        return ret;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var adornedControl = AdornedElement as FrameworkElement;

        foreach (UIElement uiElement in visualChildren)
        {
            // Puts the child's right edge 16 units left of the control's left edge: a 40×20 child
            // beside a control 100 high goes to x = -56, y = 40.
            double x = (uiElement.DesiredSize.Width * -1) + -16; //we take the thumb width and add extra padding
            double y = (adornedControl!.ActualHeight / 2) - (uiElement.DesiredSize.Height / 2);

            uiElement.Arrange(new Rect(x, y, uiElement.DesiredSize.Width, uiElement.DesiredSize.Height));
        }

        return finalSize;
    }

    protected override Visual GetVisualChild(int index)
    {
        return visualChildren[index];
    }
}

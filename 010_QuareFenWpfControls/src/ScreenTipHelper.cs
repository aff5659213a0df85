/*
 * Adjusts tooltip placement. One method moves tooltip offsets outward when an element is not
 * ribbon-aligned. An extension waits for Loaded and switches placement to the mouse pointer for
 * elements that are not inside a Fluent Ribbon.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Fluent;

namespace QuareFen.Wpf.Controls
{
    public static class ScreenTipHelper
    {
        // If isRibbonAligned == true (default), nothing is changed.
        // If false, the offsets are set to increase the distance between the opened dialog and tooltip.
        public static void SetFluentScreenTipPlacement(DependencyObject element, bool isRibbonAligned = true)
        {
            double ribbonAlignOffset = 9;

            if (!isRibbonAligned)
            {
                element.SetValue(ToolTip.HorizontalOffsetProperty, ribbonAlignOffset);
                element.SetValue(ToolTip.VerticalOffsetProperty, ribbonAlignOffset);
            }
        }

        public static void AdjustNoRibbonPlacement(this DependencyObject d)
        {
            // Objects that are not a FrameworkElement have no Loaded event and are left unchanged.
            if (d is FrameworkElement element)
            {
                element.Loaded += ElementLoaded;
            }
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            // Unsubscribing first makes the check run once only, even if the element is loaded
            // again after being moved.
            element.Loaded -= ElementLoaded;

            if (element.ParentOfType<Fluent.Ribbon>() == null)
            {
                element.SetValue(ToolTip.PlacementProperty, PlacementMode.MousePoint);
            }
        }
    }
}

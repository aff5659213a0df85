/*
 * Lets a ScrollViewer that sits inside another scrollable area pass mouse-wheel scrolling outward
 * once it cannot scroll any further in the wheel's direction. Setting the attached bool to true
 * subscribes one shared static handler to the viewer's PreviewMouseWheel, and setting it to false
 * unsubscribes it. At a boundary, the handler marks the original event handled. It then raises a
 * new MouseWheel event on the viewer's logical parent, or on its visual parent when there is no
 * logical one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors;

public class NestedScrollViewerBehavior
{
    public static readonly DependencyProperty HandleAndReraiseMouseWheelEvent =
            DependencyProperty.RegisterAttached("HandleAndReraiseMouseWheelEvent",
                                                typeof(bool),
                                                typeof(NestedScrollViewerBehavior),
                                                new PropertyMetadata(false, OnChanged));

    public static bool GetHandleAndReraiseMouseWheelEvent(DependencyObject obj) =>
        (bool)obj.GetValue(HandleAndReraiseMouseWheelEvent);

    public static void SetHandleAndReraiseMouseWheelEvent(DependencyObject obj, bool value) =>
        obj.SetValue(HandleAndReraiseMouseWheelEvent, value);

    private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only ScrollViewer targets react; on any other element the value is stored but does
        // nothing.
        if (d is ScrollViewer element)
        {
            if ((bool)e.NewValue)
            {
                element.PreviewMouseWheel += Scroll_PreviewMouseWheel;
            }
            else
            {
                element.PreviewMouseWheel -= Scroll_PreviewMouseWheel;
            }
        }
    }

    private static void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is ScrollViewer scrollViewer && !e.Handled)
        {
            // Check if we've reached the scroll boundaries
            bool atTop = scrollViewer.VerticalOffset == 0;
            // For example, with an extent of 500 and a viewport of 200, the viewer is at the
            // bottom once the offset reaches 300. When the content fits (extent ≤ viewport), both
            // flags are true, so every wheel turn goes to the parent.
            bool atBottom = scrollViewer.VerticalOffset >= (scrollViewer.ExtentHeight - scrollViewer.ViewportHeight);

            // A positive Delta means the wheel turned up; a zero Delta is treated as downward.
            if ((e.Delta > 0 && atTop) || (e.Delta <= 0 && atBottom))
            {
                // The nested ScrollViewer cannot scroll further, so bubble up to parent
                e.Handled = true;

                // Reraise the event up to the parent
                MouseWheelEventArgs eventArg = new(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = UIElement.MouseWheelEvent,
                    Source = sender
                };
                ((scrollViewer.Parent ?? VisualTreeHelper.GetParent(scrollViewer)) as UIElement)?.RaiseEvent(eventArg);
            }
        }
    }
}

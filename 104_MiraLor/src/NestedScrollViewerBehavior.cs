/*
 * Lets a nested ScrollViewer pass mouse-wheel scrolling on to its container once it cannot scroll
 * further. Setting the attached flag to true hooks a preview wheel handler on the ScrollViewer,
 * and setting it to false unhooks it. Objects that are not ScrollViewers are ignored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MiraLor
{
    public class NestedScrollViewerBehavior
    {
        public static readonly DependencyProperty HandleAndReraiseMouseWheelEvent =
            DependencyProperty.RegisterAttached("HandleAndReraiseMouseWheelEvent", typeof (bool), typeof (NestedScrollViewerBehavior),
                new PropertyMetadata(false, OnChanged));

        public static bool GetHandleAndReraiseMouseWheelEvent(DependencyObject obj)
        {
            return (bool)obj.GetValue(HandleAndReraiseMouseWheelEvent);
        }

        public static void SetHandleAndReraiseMouseWheelEvent(DependencyObject obj, bool value)
        {
            obj.SetValue(HandleAndReraiseMouseWheelEvent, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scroll = d as ScrollViewer;

            if (scroll != null)
            {
                if ((bool)e.NewValue)
                {
                    scroll.PreviewMouseWheel += Scroll_PreviewMouseWheel;
                }
                else
                {
                    scroll.PreviewMouseWheel -= Scroll_PreviewMouseWheel;
                }
            }
        }

        private static void Scroll_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var control = sender as ScrollViewer;

            if (control != null && !e.Handled)
            {
                // A positive Delta means the wheel moved up. The inner viewer is at its end when
                // it is at the top for an upward turn, or at the bottom for a downward one. For
                // example, with ExtentHeight 500 and ViewportHeight 200, an offset of 300 counts
                // as the bottom.
                if ((e.Delta > 0 && control.VerticalOffset == 0)
                    || (e.Delta <= 0 && control.VerticalOffset >= control.ExtentHeight - control.ViewportHeight))
                {
                    // Marking the preview event handled stops the inner viewer from consuming the
                    // turn. A new bubbling MouseWheel event is then raised with the same delta, so
                    // ancestors can scroll.
                    e.Handled = true;
                    var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) { RoutedEvent = UIElement.MouseWheelEvent, Source = sender };
                    ((control.Parent ?? VisualTreeHelper.GetParent(control)) as UIElement)?.RaiseEvent(eventArg);
                }
            }
        }
    }
}

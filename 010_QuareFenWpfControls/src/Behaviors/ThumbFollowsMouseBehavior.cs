/*
 * Makes a Slider set its value directly from the pointer position while the left button is held.
 * Setting the attached IsEnabled flag on a Slider hooks three preview handlers. Mouse move
 * computes and assigns the value and hands mouse capture to the template part named Thumb, mouse
 * up releases that capture, and touch down is marked handled. Clearing the flag unhooks the same
 * handlers; elements that are not a Slider are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public static class ThumbFollowsMouseBehavior
    {
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Defaults to false; the callback runs only when the value really changes, so setting true
        /// twice does not attach the handlers twice.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
          DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
            typeof(ThumbFollowsMouseBehavior), new PropertyMetadata(false, IsEnabledChanged));

        private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Slider slider)
            {
                if ((bool)e.NewValue)
                {
                    // register for slider mouse events
                    slider.PreviewMouseMove += Slider_MouseMove;
                    slider.PreviewMouseUp += Slider_MouseUp;
                    slider.PreviewTouchDown += Slider_PreviewTouchDown;
                }
                else
                {
                    slider.PreviewMouseMove -= Slider_MouseMove;
                    slider.PreviewTouchDown -= Slider_PreviewTouchDown;
                    slider.PreviewMouseUp -= Slider_MouseUp;
                }
            }
        }

        private static void Slider_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Slider slider)
            {
                //release mouse capture from slider thumb
                if (slider.Template.FindName("Thumb", slider) is Thumb thumbCtrl)
                {
                    thumbCtrl.ReleaseMouseCapture();
                }
            }
        }

        private static void Slider_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Marks touch down handled so later handlers on the route see it as already handled.
            e.Handled = true;
        }

        private static void Slider_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (sender is Slider slider)
                {
                    Point pos = e.GetPosition(slider);
                    double mousePosOnVisual;
                    double visualLength;

                    if (slider.Orientation == System.Windows.Controls.Orientation.Horizontal)
                    {
                        mousePosOnVisual = pos.X;
                        visualLength = slider.ActualWidth;
                    }
                    else
                    {
                        // Measured from the bottom edge so a vertical slider's minimum sits at the
                        // bottom: with a height of 100, a pos.Y of 20 gives 80.
                        mousePosOnVisual = slider.ActualHeight - pos.Y;
                        visualLength = slider.ActualHeight;
                    }

                    // The Captured check stops a new capture from being queued on every move once
                    // the thumb holds the mouse; the capture itself is queued on the dispatcher
                    // instead of being done inside this event.
                    if (slider.Template.FindName("Thumb", slider) is Thumb thumbCtrl
                        && Mouse.Captured != thumbCtrl)
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            // Head to capture the mouse for the thumb implicit
                            // otherwise some mouse events from the gap between
                            // the slider an the thumb are missing
                            Mouse.Capture(thumbCtrl);
                        });
                    }

                    // Maps pixels to values linearly and clamps to the range: Minimum 0, Maximum
                    // 100 and width 200 give 0.5 per pixel, so X 50 yields 25, and X -10 yields
                    // -5, which is clamped to 0.
                    var unitsPerPixel = (slider.Maximum - slider.Minimum) / visualLength;
                    var sliderValue = Math.Min(
                        Math.Max(slider.Minimum, slider.Minimum + unitsPerPixel * mousePosOnVisual), slider.Maximum);

                    slider.Value = sliderValue;
                    e.Handled = true;
                }
            }
        }
    }
}

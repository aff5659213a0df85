/*
 * Registers a ThumbColor brush that any element can carry as an attached property, defaulting to
 * null; the class stores and returns the value but reacts to no change.
 */
using System.Windows;
using System.Windows.Media;

namespace QuareFen.Wpf.Controls.Behaviors;

public class SliderBehavior
{
    public static readonly DependencyProperty ThumbColorProperty =
        DependencyProperty.RegisterAttached("ThumbColor", typeof(SolidColorBrush), typeof(SliderBehavior), new PropertyMetadata(null));

    public static SolidColorBrush GetThumbColor(DependencyObject obj) => (SolidColorBrush)obj.GetValue(ThumbColorProperty);

    public static void SetThumbColor(DependencyObject obj, SolidColorBrush value) => obj.SetValue(ThumbColorProperty, value);
}

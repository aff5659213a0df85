/*
 * Registers a DisabledOpacity attached double that defaults to 0.5, with the static Get/Set pair
 * XAML needs; it has no callback, so it only stores a value for styles or templates to read.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors
{
    public class FileMenuItemHelper
    {
        public static readonly DependencyProperty DisabledOpacityProperty =
            DependencyProperty.RegisterAttached("DisabledOpacity", typeof(double), typeof(FileMenuItemHelper), new PropertyMetadata(0.5));
        public static double GetDisabledOpacity(DependencyObject obj)
        {
            return (double)obj.GetValue(DisabledOpacityProperty);
        }
        public static void SetDisabledOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(DisabledOpacityProperty, value);
        }
    }
}

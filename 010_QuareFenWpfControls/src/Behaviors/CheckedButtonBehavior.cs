/*
 * Attached IsChecked flag, false by default and with no change callback, so it only stores a value
 * on an element for other code to read.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors;

public static class CheckedButtonBehavior
{
    public static readonly DependencyProperty IsCheckedProperty =
        DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(CheckedButtonBehavior), new(false));

    public static bool GetIsChecked(DependencyObject obj) => (bool)obj.GetValue(IsCheckedProperty);

    public static void SetIsChecked(DependencyObject obj, bool value) => obj.SetValue(IsCheckedProperty, value);
}

/*
 * Attached bool that, when true on a FrameworkElement, marks every PreviewMouseRightButtonUp
 * reaching it as handled. Setting it false removes the handler.
 */
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors;

public static class RightClickHandledBehavior
{
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
        "IsEnabled", typeof(bool), typeof(RightClickHandledBehavior), new PropertyMetadata(default(bool), IsEnabledChanged));

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    /// <summary>
    /// Targets that are not FrameworkElements store the value but get no handler.
    /// </summary>
    private static void IsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is FrameworkElement element)
        {
            if ((bool)e.NewValue)
            {
                element.PreviewMouseRightButtonUp += Element_PreviewMouseRightButtonUp;
            }
            else
            {
                element.PreviewMouseRightButtonUp -= Element_PreviewMouseRightButtonUp;
            }
        }
    }

    /// <summary>
    /// The preview args are shared with the bubbling MouseRightButtonUp. Marking them handled also
    /// stops right-button-up handlers further along that do not ask for handled events.
    /// </summary>
    private static void Element_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }
}

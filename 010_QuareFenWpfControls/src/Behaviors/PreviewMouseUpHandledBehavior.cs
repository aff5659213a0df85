/*
 * Attached bool that, when true on a FrameworkElement, marks every PreviewMouseUp reaching it as
 * handled. Setting it false removes the handler.
 */
using System.Windows;
using System.Windows.Input;

namespace QuareFen.Wpf.Controls.Behaviors;

public static class PreviewMouseUpHandledBehavior
{
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
        "IsEnabled", typeof(bool), typeof(PreviewMouseUpHandledBehavior), new PropertyMetadata(default(bool), IsEnabledChanged));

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
                element.PreviewMouseUp += Element_PreviewMouseUp;
            }
            else
            {
                element.PreviewMouseUp -= Element_PreviewMouseUp;
            }
        }
    }

    /// <summary>
    /// Preview and bubbling mouse-up events share their args in WPF. Marking the preview handled
    /// here also stops MouseUp handlers that do not ask for handled events.
    /// </summary>
    private static void Element_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
    }
}

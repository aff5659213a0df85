/*
 * Declares two bool attached properties that toggle-button styles can read to place and show
 * on/off text. Neither has a change callback, so they only hold values for templates or triggers
 * to bind to.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors;

public class OnOffSwitchToggleButtonAttachedProperties
{
    /// <summary>
    /// Defaults to false, so the text is not placed on the left unless this is set.
    /// </summary>
    public static readonly DependencyProperty OnOffTextIsLeftProperty = DependencyProperty.RegisterAttached(
        "OnOffTextIsLeft",
        typeof(bool),
        typeof(OnOffSwitchToggleButtonAttachedProperties),
        new PropertyMetadata(false));

    public static bool GetOnOffTextIsLeft(DependencyObject obj)
    {
        return (bool)obj.GetValue(OnOffTextIsLeftProperty);
    }

    public static void SetOnOffTextIsLeft(DependencyObject obj, bool value)
    {
        obj.SetValue(OnOffTextIsLeftProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the label shows unless this is set to false.
    /// </summary>
    public static readonly DependencyProperty IsOnOffLabelVisibleProperty = DependencyProperty.RegisterAttached(
        "IsOnOffLabelVisible",
        typeof(bool),
        typeof(OnOffSwitchToggleButtonAttachedProperties),
        new PropertyMetadata(true));

    public static bool GetIsOnOffLabelVisible(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsOnOffLabelVisibleProperty);
    }

    public static void SetIsOnOffLabelVisible(DependencyObject obj, bool value)
    {
        obj.SetValue(IsOnOffLabelVisibleProperty, value);
    }
}

/*
 * Declares an Underline attached bool, false by default and with no change callback, so it only
 * holds a value for styles or templates to read.
 */
using System.Windows;

namespace QuareFen.Wpf.Controls.Behaviors;

public class TextBlockAttachedProperties
{
    public static readonly DependencyProperty UnderlineProperty = DependencyProperty.RegisterAttached(
        "Underline",
        typeof(bool),
        typeof(TextBlockAttachedProperties),
        new PropertyMetadata(false));

    public static bool GetUnderline(DependencyObject obj)
    {
        return (bool)obj.GetValue(UnderlineProperty);
    }

    public static void SetUnderline(DependencyObject obj, bool value)
    {
        obj.SetValue(UnderlineProperty, value);
    }
}

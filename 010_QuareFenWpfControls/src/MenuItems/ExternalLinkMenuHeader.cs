/*
 * Lookless menu-header control that exposes two bindable strings, Text and Description. Both
 * default to an empty string, so a template bound to them shows blank text rather than null until
 * a value is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.MenuItems;

public class ExternalLinkMenuHeader : Control
{
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
        typeof(ExternalLinkMenuHeader), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty DescriptionProperty =
        DependencyProperty.Register("Description", typeof(string),
            typeof(ExternalLinkMenuHeader), new PropertyMetadata(string.Empty));

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }
}

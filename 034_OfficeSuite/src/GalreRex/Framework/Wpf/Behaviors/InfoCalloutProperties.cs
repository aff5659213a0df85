/*
 * Stores a title, text, popup id and help URL as attached string properties on a Callout. There
 * are no change callbacks, so setting a value only stores it for whatever reads it through the
 * getters. InfoCalloutPopupProperties writes these values from a CalloutPopup, but they can also
 * be set on a Callout directly.
 */
using System.Windows;
using GalreRex.Framework.Wpf.Controls.Callouts;
using QuareFen.Wpf.Controls.Callouts;

namespace GalreRex.Framework.Wpf.Behaviors;

public static class InfoCalloutProperties
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.RegisterAttached("Title", typeof(string),
            typeof(InfoCalloutProperties));

    public static string GetTitle(Callout obj)
    {
        return (string)obj.GetValue(TitleProperty);
    }

    public static void SetTitle(Callout obj, string value)
    {
        obj.SetValue(TitleProperty, value);
    }

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.RegisterAttached("Text", typeof(string),
            typeof(InfoCalloutProperties));

    public static string GetText(Callout obj)
    {
        return (string)obj.GetValue(TextProperty);
    }

    public static void SetText(Callout obj, string value)
    {
        obj.SetValue(TextProperty, value);
    }

    public static readonly DependencyProperty PopupIdProperty =
        DependencyProperty.RegisterAttached("PopupId", typeof(string),
            typeof(InfoCalloutProperties));

    public static string GetPopupId(Callout obj)
    {
        return (string)obj.GetValue(PopupIdProperty);
    }

    public static void SetPopupId(Callout obj, string value)
    {
        obj.SetValue(PopupIdProperty, value);
    }

    /// <summary>
    /// Giving null as the default here matches the default the other three properties get without
    /// metadata, so all four read as null until they are set.
    /// </summary>
    public static readonly DependencyProperty HelpUrlProperty =
        DependencyProperty.RegisterAttached("HelpUrl", typeof(string),
            typeof(InfoCalloutProperties), new PropertyMetadata(null));

    public static string GetHelpUrl(Callout obj)
    {
        return (string)obj.GetValue(HelpUrlProperty);
    }

    public static void SetHelpUrl(Callout obj, string value)
    {
        obj.SetValue(HelpUrlProperty, value);
    }
}

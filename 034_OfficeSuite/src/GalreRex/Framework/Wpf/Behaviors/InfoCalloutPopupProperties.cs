/*
 * Lets a title, text, popup id and help URL be set on a CalloutPopup, and copies each new value
 * onto the popup's inner Callout through the matching InfoCalloutProperties setter. Each of the
 * four attached string properties has a change callback that does this copying. The Callout is
 * therefore only updated when a value differs from the previous one on the popup, and because the
 * default is null, a property that is never set forwards nothing. Copying runs one way: a value
 * set directly on the Callout is not pushed back and can be overwritten by the next change on the
 * popup.
 */
using System.Windows;
using GalreRex.Framework.Wpf.Controls.Popups;
using QuareFen.Wpf.Controls.Popups;

namespace GalreRex.Framework.Wpf.Behaviors;

public static class InfoCalloutPopupProperties
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.RegisterAttached("Title", typeof(string),
            typeof(InfoCalloutPopupProperties),
            new FrameworkPropertyMetadata(OnTitleChanged));

    public static string GetTitle(CalloutPopup obj)
    {
        return (string)obj.GetValue(TitleProperty);
    }

    public static void SetTitle(CalloutPopup obj, string value)
    {
        obj.SetValue(TitleProperty, value);
    }

    public static readonly DependencyProperty TextProperty =
        DependencyProperty.RegisterAttached("Text", typeof(string),
            typeof(InfoCalloutPopupProperties),
            new FrameworkPropertyMetadata(OnTextChanged));

    public static string GetText(CalloutPopup obj)
    {
        return (string)obj.GetValue(TextProperty);
    }

    public static void SetText(CalloutPopup obj, string value)
    {
        obj.SetValue(TextProperty, value);
    }

    public static readonly DependencyProperty PopupIdProperty =
        DependencyProperty.RegisterAttached("PopupId", typeof(string),
            typeof(InfoCalloutPopupProperties),
            new FrameworkPropertyMetadata(OnPopupIdChanged));

    public static string GetPopupId(CalloutPopup obj)
    {
        return (string)obj.GetValue(PopupIdProperty);
    }

    public static void SetPopupId(CalloutPopup obj, string value)
    {
        obj.SetValue(PopupIdProperty, value);
    }

    /// <summary>
    /// Registered with plain PropertyMetadata rather than FrameworkPropertyMetadata. No framework
    /// options are passed to the other three either, so the change callback here behaves the same
    /// way theirs do.
    /// </summary>
    public static readonly DependencyProperty HelpUrlProperty =
        DependencyProperty.RegisterAttached("HelpUrl", typeof(string),
            typeof(InfoCalloutPopupProperties), new PropertyMetadata(OnHelpUrlChanged));

    public static string GetHelpUrl(CalloutPopup obj)
    {
        return (string)obj.GetValue(HelpUrlProperty);
    }

    public static void SetHelpUrl(CalloutPopup obj, string value)
    {
        obj.SetValue(HelpUrlProperty, value);
    }


    private static void OnTitleChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        // Attached properties can be set on any DependencyObject, not only through the typed
        // setters. On anything other than a CalloutPopup, the value is stored but not forwarded.
        if (d is CalloutPopup popup)
        {
            InfoCalloutProperties.SetTitle(popup.Callout, (string)e.NewValue);
        }
    }

    private static void OnTextChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is CalloutPopup popup)
        {
            InfoCalloutProperties.SetText(popup.Callout, (string)e.NewValue);
        }
    }

    private static void OnPopupIdChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is CalloutPopup popup)
        {
            InfoCalloutProperties.SetPopupId(popup.Callout, (string)e.NewValue);
        }
    }

    private static void OnHelpUrlChanged(DependencyObject d,
        DependencyPropertyChangedEventArgs e)
    {
        if (d is CalloutPopup popup)
        {
            InfoCalloutProperties.SetHelpUrl(popup.Callout, (string)e.NewValue);
        }
    }
}

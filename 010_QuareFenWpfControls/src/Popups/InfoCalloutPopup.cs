/*
 * A callout popup whose content is an InfoCallout. CreateCallout creates the callout and keeps it,
 * and ConfigureCallout then copies the title, text, id and help link onto it and listens for its
 * Closed event. CreateCallout must therefore run before ConfigureCallout. When the callout closes
 * itself, the popup closes through Close(true, false). If the popup is unloaded and loaded again,
 * it reopens unless the callout was already closed.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using QuareFen.Wpf.Controls.Callouts;

namespace QuareFen.Wpf.Controls.Popups;

[ContentProperty("Child")]
[DefaultProperty("Child")]
public class InfoCalloutPopup : CalloutPopup
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title),
        typeof(string),
        typeof(InfoCalloutPopup),
        new PropertyMetadata(null));

    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text),
        typeof(string),
        typeof(InfoCalloutPopup),
        new PropertyMetadata(null));

    public static readonly DependencyProperty PopupIdProperty = DependencyProperty.Register(
        nameof(PopupId),
        typeof(string),
        typeof(InfoCalloutPopup),
        new PropertyMetadata(null));

    public static readonly DependencyProperty HelpUrlProperty = DependencyProperty.Register(
        nameof(HelpUrl),
        typeof(string),
        typeof(InfoCalloutPopup),
        new PropertyMetadata(null));

    /// <summary>
    /// Set by Unloaded and cleared by the next Loaded, so the reopen check runs only on a reload.
    /// </summary>
    private bool unloaded;
    private InfoCallout callout;

    public InfoCalloutPopup()
    {
        Loaded += CalloutPopup_Loaded;
        Unloaded += CalloutPopup_Unloaded;
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public string PopupId
    {
        get => (string)GetValue(PopupIdProperty);
        set => SetValue(PopupIdProperty, value);
    }

    public string HelpUrl
    {
        get => (string)GetValue(HelpUrlProperty);
        set => SetValue(HelpUrlProperty, value);
    }

    /// <summary>
    /// Keeps the new callout so ConfigureCallout and the reload and close handlers can reach it.
    /// </summary>
    public override Callout CreateCallout()
    {
        callout = new InfoCallout();

        return callout;
    }

    /// <summary>
    /// Values are copied once, here, so later changes to the popup's Title, Text, PopupId or
    /// HelpUrl do not reach the callout.
    /// </summary>
    public override void ConfigureCallout()
    {
        callout.Closed += Callout_Closed;
        callout.PopupId = PopupId;
        callout.Title = Title;
        callout.Text = Text;
        callout.HelpUrl = HelpUrl;

        base.ConfigureCallout();
    }

    private void CalloutPopup_Unloaded(object sender, RoutedEventArgs e)
    {
        unloaded = true;
    }

    /// <summary>
    /// After a reload, the popup is reopened only if the user has not closed the callout and the
    /// popup is not already open.
    /// </summary>
    private void CalloutPopup_Loaded(object sender, RoutedEventArgs e)
    {
        if (unloaded)
        {
            if (callout.IsClosed == false && IsOpen == false)
            {
                IsOpen = true;
            }

            unloaded = false;
        }
    }

    /// <summary>
    /// Unsubscribes before closing, so this closing path runs once per callout.
    /// </summary>
    private void Callout_Closed(object sender, EventArgs e)
    {
        callout.Closed -= Callout_Closed;

        Close(true, false);
    }
}

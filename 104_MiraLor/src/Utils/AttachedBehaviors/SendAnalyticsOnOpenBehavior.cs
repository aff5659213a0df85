/*
 * Reports window navigation to the analytics tracker. When IsEnabled is set on a Window,
 * Initialized pushes a page view named by PageName, or by the window class name when PageName is
 * unset. Closed pops one page view. Setting IsEnabled to false removes both handlers; other
 * element types are ignored.
 */
using System.Windows;
using CommonServiceLocator;
using MiraLor.Utils.Analytics;

namespace MiraLor.Utils.AttachedBehaviors;

public static class SendAnalyticsOnOpenBehavior
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SendAnalyticsOnOpenBehavior),
            new PropertyMetadata(false, OnIsEnabledChanged));

    public static readonly DependencyProperty PageNameProperty =
        DependencyProperty.RegisterAttached("PageName", typeof(string), typeof(SendAnalyticsOnOpenBehavior), new PropertyMetadata(null));

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    public static string? GetPageName(DependencyObject obj)
    {
        return (string)obj.GetValue(PageNameProperty);
    }

    public static void SetPageName(DependencyObject obj, string value)
    {
        obj.SetValue(PageNameProperty, value);
    }

    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not Window wnd)
            return;

        if (e is { NewValue: bool isEnabled })
        {
            if (isEnabled)
            {
                wnd.Initialized += Window_Initialized;
                wnd.Closed += Window_Closed;
            }
            else
            {
                wnd.Initialized -= Window_Initialized;
                wnd.Closed -= Window_Closed;
            }
        }
    }

    private static void Window_Closed(object? sender, EventArgs e)
    {
        // Passes no page name, so each close removes one entry pushed by some earlier Initialized.
        ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>().PopPageView();
    }

    private static void Window_Initialized(object? sender, EventArgs e)
    {
        // Without PageName the short class name is used, without its namespace. The same string is
        // passed as both arguments.
        var pageName = GetPageName((DependencyObject)sender) ?? sender.GetType().Name;
        ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>().PushPageView(pageName, pageName);
    }
}

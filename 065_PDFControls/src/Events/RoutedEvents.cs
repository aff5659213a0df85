/*
 * Registers two bubbling routed events, a permission request and a link click, and provides
 * helpers that raise them from an element with that element as the source.
 */
using System.Windows;

namespace PDF.Controls.Events;

public static class RoutedEvents
{
    public static readonly RoutedEvent RequestPermissionsEvent = EventManager.RegisterRoutedEvent("RequestPermissions", RoutingStrategy.Bubble, typeof(EventHandler<RequestPermissionsEventArgs>), typeof(RoutedEvents));
    
    /// <summary>
    /// Handlers on elements above sender in the tree see the event as it bubbles up.
    /// </summary>
    public static void RaiseRequestPermissions(UIElement sender, Permissions permissions)
    {
        sender.RaiseEvent(new RequestPermissionsEventArgs(RequestPermissionsEvent, sender, permissions));
    }

    public static readonly RoutedEvent LinkClickEvent = EventManager.RegisterRoutedEvent("LinkClick", RoutingStrategy.Bubble, typeof(EventHandler<LinkClickEventArgs>), typeof(RoutedEvents));

    public static void RaiseLinkClick(UIElement sender, string uri)
    {
        sender.RaiseEvent(new LinkClickEventArgs(LinkClickEvent, sender, uri));
    }
}

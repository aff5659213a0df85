/*
 * Routed event data for a link click, carrying the link's target as a string.
 */
using System.Windows;

namespace PDF.Controls.Events;

public class LinkClickEventArgs : RoutedEventArgs
{
    public string Uri { get; protected set; }
    public LinkClickEventArgs(RoutedEvent routedEvent, object source, string uri) : base(routedEvent, source)
    {
        Uri = uri;
    }
}

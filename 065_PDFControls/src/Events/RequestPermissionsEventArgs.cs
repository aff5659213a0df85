/*
 * Routed event data naming the permissions an element needs on the document before it can proceed.
 */
using System.Windows;

namespace PDF.Controls.Events;

public class RequestPermissionsEventArgs : RoutedEventArgs
{
    public Permissions Permissions { get; }

    public RequestPermissionsEventArgs(RoutedEvent routedEvent, object source, Permissions permissions) : base(routedEvent, source)
    {
        Permissions = permissions;
    }
}

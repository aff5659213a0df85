/*
 * Checks that a document grants the given permissions, first asking the element tree to supply
 * them through the RequestPermissions event when it does not, then checking again.
 */
using PDF.Controls.Events;
using System.Windows;

namespace PDF.Controls.Helpers;

internal static class PermissionsHelper
{
    internal static bool EnsurePermissions(UIElement sender, PDF.Document document, Permissions permissions)
    {
        if (!document.HasPermissions(permissions))
        {
            RoutedEvents.RaiseRequestPermissions(sender, permissions);
            return document.HasPermissions(permissions);
        }
        return true;
    }
}

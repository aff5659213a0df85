/*
 * Shows a desktop notification described by a single context object.
 */
using GalreRex.DesktopNotifications;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications;

public interface IDesktopNotifier
{
    void Show(DesktopNotificationContext context);
}

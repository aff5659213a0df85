using GalreRex.DesktopNotifications;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications;

/// <summary>
/// The notifier of systems older than Windows 10, which have no toasts: it shows nothing.
/// </summary>
public class NullDesktopNotifier : IDesktopNotifier
{
    public void Show(DesktopNotificationContext context)
    {
    }
}

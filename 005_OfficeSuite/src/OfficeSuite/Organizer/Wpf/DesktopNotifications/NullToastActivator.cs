using System;
using Windows.ApplicationModel.Activation;
using Windows.UI.Notifications;
using GalreRex.DesktopNotifications;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications;

/// <summary>
/// The toast activator of systems older than Windows 10, where no toast is shown: it never raises Activated.
/// </summary>
public class NullToastActivator : IToastActivator
{
    public event EventHandler<ActivationEventArgs> Activated
    {
        add { }
        remove { }
    }

    public void Activate(ToastActivatedEventArgs args)
    {
    }

    public void Activate(ToastNotificationActivatedEventArgs args)
    {
    }
}

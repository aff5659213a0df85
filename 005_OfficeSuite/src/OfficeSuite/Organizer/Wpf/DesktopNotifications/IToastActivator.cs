/*
 * Takes toast activations as either of two Windows argument types and exposes one Activated event.
 */
using System;
using Windows.ApplicationModel.Activation;
using Windows.UI.Notifications;
using GalreRex.DesktopNotifications;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications;

public interface IToastActivator
{
    event EventHandler<ActivationEventArgs> Activated;

    void Activate(ToastActivatedEventArgs args);

    void Activate(ToastNotificationActivatedEventArgs args);
}

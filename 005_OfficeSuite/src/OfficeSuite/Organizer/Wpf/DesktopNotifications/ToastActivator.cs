using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Windows.ApplicationModel.Activation;
using Windows.UI.Notifications;
using GalreRex.DesktopNotifications;

namespace OfficeSuite.Organizer.Wpf.DesktopNotifications;

/// <summary>
/// Tells a clicked toast to its listeners with the data that ToastDesktopNotifier put in the toast's launch
/// argument (its key/value pairs as JSON).
/// </summary>
public class ToastActivator : IToastActivator
{
    public event EventHandler<ActivationEventArgs> Activated;

    public void Activate(ToastActivatedEventArgs args) => Activate(args.Arguments);

    public void Activate(ToastNotificationActivatedEventArgs args) => Activate(args.Argument);

    private void Activate(string launchArgument)
    {
        Activated?.Invoke(this, new ActivationEventArgs
        {
            Data = string.IsNullOrEmpty(launchArgument) ? null : JsonConvert.DeserializeObject<List<KeyValuePair<string, string>>>(launchArgument),
        });
    }
}

/*
 * A COM-visible toast notification activator, registered under a fixed GUID and exposing the
 * activation callback interface; its OnActivated override has an empty body, so it does nothing
 * with the arguments, user input or app id it receives.
 */
using AutoUpdate.Notifications.Activator;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Runtime.InteropServices;

namespace SynchronizerApp.Services
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("705F9D89-BA67-4571-9831-79ADE685F65B"), ComVisible(true)]
    public class SynchronizerNotificationActivator : NotificationActivator
    {
        public static event EventHandler<EventArgs>
            Activated;

        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
        }
    }
}

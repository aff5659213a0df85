/*
 * COM-visible toast activator registered in App.RegisterForWin10Notifications. Each activation is
 * republished through a static event, and App.SubscribeForToastNotifications attaches the handler
 * it receives to that event.
 */
using AutoUpdate.Notifications;
using AutoUpdate.Notifications.Activator;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Runtime.InteropServices;

namespace OfficeSuiteAutoUpdate.Notifications
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(NotificationActivator.INotificationActivationCallback))]
    [Guid("2FD1B642-CA5D-4583-BCCF-12EF694A9D59")]
    [ComVisible(true)]
    public class OfficeSuiteAutoUpdateNotificationActivator : NotificationActivator
    {
        public static event EventHandler<NotificationActivatedArgs> Activated;

        /// <summary>
        /// Only the arguments string is forwarded; user input and the app user model id are
        /// dropped, and an activation with no subscribers does nothing.
        /// </summary>
        public override void OnActivated(string arguments, NotificationUserInput userInput, string appUserModelId)
        {
            if (Activated != null)
            {
                Activated(this, new NotificationActivatedArgs(arguments));
            }
        }
    }
}

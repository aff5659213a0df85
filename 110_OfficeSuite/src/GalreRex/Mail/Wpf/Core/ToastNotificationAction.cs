/*
 * Shows a desktop toast when a raised interaction request reaches a window that is inactive or
 * minimized, using the notification's title and its content text.
 */
using GalreRex.DesktopNotifications;
using OfficeSuite.Organizer.Wpf.Core.Data;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace GalreRex.Mail.Wpf.Core
{
    public class ToastNotificationAction : TriggerAction<Window>
    {
        /// <summary>
        /// Called each time a toast is shown to get the notifier; it has to be set before the
        /// action fires, since it is invoked without a null check.
        /// </summary>
        public Func<OfficeSuite.Organizer.Wpf.DesktopNotifications.IDesktopNotifier> DesktopNotificationFactory { get; set; }

        protected override void Invoke(object parameter)
        {
            var interactionRequestArgs = parameter as InteractionRequestedEventArgs;
            if ((interactionRequestArgs != null && !AssociatedObject.IsActive) || AssociatedObject.WindowState == WindowState.Minimized)
            {
                var notification = interactionRequestArgs.Context as Notification;
                var content = notification.Content as DesktopNotificationContent;
                // Content of any type other than DesktopNotificationContent shows nothing.
                if (content != null)
                {
                    if (!AssociatedObject.IsActive || AssociatedObject.WindowState == WindowState.Minimized)
                    {
                        // The title comes from the notification and the text from its content.
                        var notificationContext = new DesktopNotificationContext();
                        notificationContext.Title = notification.Title;
                        notificationContext.Text = content.Text;
                        DesktopNotificationFactory().Show(notificationContext);
                    }
                }
            }
        }
    }   
}

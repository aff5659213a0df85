/*
 * Turns a Promotion into a displayable notification: a toast on Windows 10 or higher, a balloon
 * tip otherwise. Each path copies the payload's title and content into its own details type, and
 * the toast path also adds an image, an optional button and tap arguments, all built from the same
 * prefixed action URL.
 */
using MiraLor.Promotions;
using System;
using System.IO;
using Microsoft.Toolkit.Uwp.Notifications;

namespace OfficeSuiteAutoUpdate.Notifications
{
    class NotificationFactory
    {
        private static readonly string TAG = "NotificationFactory";

        internal Notification CreateNotification(Promotion promotion)
        {
            if (promotion == null)
            {
                throw new ArgumentNullException(nameof(promotion));
            }

            // The Windows version check decides which details type is built, so only one of the
            // two transform methods runs per call.
            Notification notification = null;
			if (ToastNotificationActivator.IsWindows10OrHigher())
            {
			    notification = new OfficeSuiteToastNotification(TransformToToastNotificationDetails(promotion));
            }
            else
            {
                notification = new OfficeSuiteBalloonTipNotification(TransformToNotificationDetails(promotion));
            }
            
            return notification;
        }

        private NotificationDetails TransformToNotificationDetails(Promotion promotion)
        {
            var notificationDetails = new NotificationDetails(
                promotion.Payload.NotificationTitle,
                promotion.Payload.NotificationContent)
            {
                ActionUrl = promotion.Payload?.ActionUrl
            };

            return notificationDetails;
        }

        /// <summary>
        /// The image path is the promotion id joined to the toast image directory; the file's
        /// existence is not checked here.
        /// </summary>
        private ToastNotificationDetails TransformToToastNotificationDetails(Promotion promotion)
        {
            var notificationDetails = new ToastNotificationDetails(
                promotion.Payload.NotificationTitle,
                promotion.Payload.NotificationContent)
            {
                // Get the image path from the toast cache directory
                Image = Path.Combine(MiraLor.PathConstants.ToastImageLocalDirectory, promotion.Id)
            };

			// Add action button if the promo has any.
            if (promotion.Payload.ActionText != null)
            {
				// Prefix the url with the key to check for on the receiving application.
                string action = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);
				var toastAction = new ToastAction(promotion.Payload.ActionText, action) { ActivationType = ToastActivationType.Foreground };

                // The list holds just this one button, so a toast shows at most one action.
                notificationDetails.ToastActions = new System.Collections.Generic.List<ToastAction>() { toastAction };
            }

            // Tapping the toast body and pressing the button yield the same prefixed argument
            // string.
            if (promotion.Payload.ActionUrl != null)
            {
				// Prefix the url with the key to check for on the receiving application.
                string args = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);
                notificationDetails.NotificationTapArgs = args;
            }

            return notificationDetails;
        }

        private string PrefixToastNotificationArguments(string arguments)
        {
            // For an ActionUrl of "open" this returns "ToastArgs:open"; a null argument formats as
            // empty, giving "ToastArgs:".
            return String.Format("{0}{1}", "ToastArgs:", arguments);
        }
    }
}

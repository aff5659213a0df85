/*
 * Turns a promotion into a notification that can be shown, picking a toast on Windows 10 or higher
 * and a tray balloon otherwise. Both paths copy the payload's title and content. The toast path
 * also adds an image path built from the promotion id, a dismiss button, an optional open button
 * and tap arguments. All of these arguments are prefixed so that
 * OfficeSuiteToastNotification.ToastActivated can recognise them.
 */
using MiraLor;
using MiraLor.Promotions;
using MiraLor.Utils;
using System;
using System.Collections.Generic;
using System.IO;

namespace AutoUpdate.Notifications
{
    internal class PromotionNotificationFactory
    {
        /// <summary>
        /// This path is passed to every balloon notification as its icon resource and is not used
        /// for toasts.
        /// </summary>
        readonly string balloonIconPath;

        public PromotionNotificationFactory(string balloonIconPath)
        {
            this.balloonIconPath = balloonIconPath;
        }

        internal Notification CreateNotification(Promotion promotion)
        {
            if (promotion is null)
            {
                throw new ArgumentNullException(nameof(promotion));
            }

            Notification notification = null;

            if (Windows10Detector.IsWindows10OrHigher())
            {
                notification = new OfficeSuiteToastNotification(TransformToToastNotificationDetails(promotion));
            }
            else
            {
                notification = new OfficeSuiteBalloonTipNotification(TransformToNotificationDetails(promotion), balloonIconPath);
            }

            return notification;
        }

        NotificationDetails TransformToNotificationDetails(Promotion promotion)
        {
            // The balloon keeps only the title, content and action URL. A blank title or content
            // throws from the NotificationDetails constructor.
            return new NotificationDetails(promotion.Payload.NotificationTitle, promotion.Payload.NotificationContent)
            {
                ActionUrl = promotion.Payload?.ActionUrl
            };
        }

        ToastNotificationDetails TransformToToastNotificationDetails(Promotion promotion)
        {
            // The image path is the local toast image directory combined with the promotion id, so
            // the id "p1" yields that directory plus "p1".
            var toastNotificationDetails = new ToastNotificationDetails(promotion.Payload.NotificationTitle, promotion.Payload.NotificationContent)
            {
                Image = Path.Combine(PathConstants.ToastImageLocalDirectory, promotion.Id)
            };

            ToastAction dismissToastButton = GetDismissAction();

            // The dismiss button is always added first, so any open button follows it.
            var toastActions = new List<ToastAction>() { dismissToastButton };
            // Without action text there is no open button; tapping the toast body still opens
            // the action link when there is one, as the balloon does.
            if (promotion.Payload.ActionText != null)
            {
                string actionUrl = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);
                var openActionUrlToastButton = new ToastAction(promotion.Payload.ActionText, actionUrl)
                {
                    ActivationType = Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Foreground
                };
                toastActions.Add(openActionUrlToastButton);
            }

            // Tap arguments are set only when there is an action URL; otherwise
            // NotificationTapArgs stays null.
            if (promotion.Payload.ActionUrl != null)
            {
                var notificationTapArgs = PrefixToastNotificationArguments(promotion.Payload.ActionUrl);
                toastNotificationDetails.NotificationTapArgs = notificationTapArgs;
            }

            toastNotificationDetails.ToastActions = toastActions;

            return toastNotificationDetails;
        }

        /// <summary>
        /// Prepends the shared prefix, so "Dismiss" becomes "ToastArgs:Dismiss".
        /// </summary>
        string PrefixToastNotificationArguments(string arguments)
        {
            return $"{OfficeSuiteToastNotification.ToastArgumentsPrefix}{arguments}";
        }

        ToastAction GetDismissAction()
        {
            // The button label comes from the localizer under the DismissToastButton key. Clicking
            // the button brings back the dismiss argument, which ToastActivated ignores.
            string dismiss = OfficeSuite.Localization.LocalizersRegistry.Localize("DismissToastButton");
            string dismissArgs = PrefixToastNotificationArguments(OfficeSuiteToastNotification.DismissArgument);
            var dismissToastButton = new ToastAction(dismiss, dismissArgs)
            {
                ActivationType = Microsoft.Toolkit.Uwp.Notifications.ToastActivationType.Foreground
            };
            return dismissToastButton;
        }
    }
}

/*
 * Shows a promotion as a Windows toast and handles its activation. The constructor builds the
 * toast once from the details and hooks failure logging, and Show and Hide pass that same toast to
 * a notifier. Button and tap arguments come back through the static ToastActivated, which strips
 * the shared prefix and then either ignores a dismiss or runs the action.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using QuareFen.Logging;
using MiraLor.BrivoVia;
using System;
using Windows.Foundation;
using Windows.UI.Notifications;

namespace AutoUpdate.Notifications
{
    public class OfficeSuiteToastNotification : Notification
    {
        public const string ToastArgumentsPrefix = "ToastArgs:";

        static readonly string TAG = $"{nameof(OfficeSuiteToastNotification)}";

        ToastNotificationDetails _notificationDetails;
        ToastNotification _toastNotification;
        /// <summary>
        /// This is the dismiss button's argument. The factory sends it with the prefix, and
        /// ToastActivated matches it after the prefix is removed.
        /// </summary>
        internal const string DismissArgument = "Dismiss";

        public OfficeSuiteToastNotification(ToastNotificationDetails notificationDetails)
        {
            _notificationDetails = notificationDetails ?? throw new ArgumentNullException(nameof(notificationDetails));

            var toastNotificationCreator = new ToastNotificationCreator();
            _toastNotification = toastNotificationCreator.Create(_notificationDetails);

            _toastNotification.Failed += ToastFailed;
        }

        internal override void Show()
        {
            DesktopNotificationManagerCompat.CreateToastNotifier().Show(_toastNotification);
        }

        internal override void Hide()
        {
            // Failures to remove the toast are logged at debug level and swallowed, so Hide never
            // throws.
            try
            {
                if (_toastNotification != null)
                {
                    DesktopNotificationManagerCompat.CreateToastNotifier().Hide(_toastNotification);
                }
            }
            catch (Exception ex)
            {
                Log.WriteDebug(TAG, $"Failed to remove toast notification\n{ex.ToString()}");
            }
        }

        /// <summary>
        /// This is the entry point for toast activations. Blank arguments do nothing.
        /// "ToastArgs:Dismiss" becomes "Dismiss" and returns. "ToastArgs:abc" runs the action for
        /// "abc" with the current login state.
        /// </summary>
        public static async void ToastActivated(string toastArguments)
        {
            if (!string.IsNullOrWhiteSpace(toastArguments))
            {
                string actionUrl = RemoveToastArgsPrefix(toastArguments);
                if (actionUrl == DismissArgument)
                {
                    return;
                }

                await ExecuteAction(actionUrl, BrivoVia.Instance.CurrentUser.IsLogged);
            }
        }

        static string RemoveToastArgsPrefix(string toastArguments)
        {
            string actionUrl = toastArguments;

            // Arguments that lack the prefix are returned unchanged.
            if (toastArguments.StartsWith(ToastArgumentsPrefix))
            {
                actionUrl = toastArguments.Remove(0, ToastArgumentsPrefix.Length);
            }

            return actionUrl;
        }

        void ToastFailed(ToastNotification sender, ToastFailedEventArgs e)
        {
            var error = e.ErrorCode.ToString();
            Log.WriteRelease(TAG, $"Failed to show toast notification. Reason: {error}");
        }
    }
}

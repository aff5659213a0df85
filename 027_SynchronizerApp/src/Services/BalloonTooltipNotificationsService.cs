/*
 * Shows app notifications as a balloon tip on the tray icon supplied by the injected provider,
 * titled "TelreZo" with the info icon and a 20-second timeout. Both public methods share one path,
 * and any button data is dropped. Each call attaches a pair of one-shot handlers to the icon: a
 * click runs the caller's action, and either a click or a close detaches both handlers. This keeps
 * handlers from piling up on an icon that is reused across notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SynchronizerApp.Services
{
    public class BalloonTooltipNotificationsService : IToastNotificationsService
    {
        /// <summary>
        /// Balloon timeout in milliseconds.
        /// </summary>
        private const int DefaultBalloonTimeoutMs = 20000;

        private readonly INotifyIconProvider iconProvider;
        public BalloonTooltipNotificationsService(INotifyIconProvider iconProvider)
        {
            this.iconProvider = iconProvider;
        }

        public void ShowToastNotification(string text, Action activatedHandler)
        {
            this.ShowNotificationCore(text, activatedHandler);
        }

        public void ShowToastNotificationWithButtons(string text, IEnumerable<(string content, string arguments)> buttonsData, Action activatedHandler)
        {
            // Not supported. Show a tooltip without buttons.
            this.ShowNotificationCore(text, activatedHandler);
        }

        private void ShowNotificationCore(string text, Action activatedHandler)
        {
            var icon = this.iconProvider.Provide();

            icon.ShowBalloonTip(DefaultBalloonTimeoutMs, "TelreZo", text, ToolTipIcon.Info);

            // Both delegates are declared as null first so that each lambda can refer to the other
            // when it unsubscribes.
            EventHandler handlerClicked = null;
            EventHandler handlerClosed = null;

            // On a click, both handlers are detached before the caller's action runs, so one
            // balloon fires the action at most once.
            handlerClicked = (sender, e) =>
            {
                icon.BalloonTipClicked -= handlerClicked;
                icon.BalloonTipClosed -= handlerClosed;

                activatedHandler();
            };

            icon.BalloonTipClicked += handlerClicked;

            // A close without a click detaches the handlers without running the action.
            handlerClosed = (sender, e) =>
            {
                icon.BalloonTipClicked -= handlerClicked;
                icon.BalloonTipClosed -= handlerClosed;
            };

            icon.BalloonTipClosed += handlerClosed;
        }

        private void TooltipClicked(object sender, EventArgs e)
        {
            var icon = this.iconProvider.Provide();
            icon.BalloonTipClicked -= this.TooltipClicked;
        }
    }
}

/*
 * Handles clicks on desktop toast notifications by bringing the mail view forward. Clicks that
 * arrive while the worker is inactive are queued and replayed on the next activation; while
 * active, they are handled at once. The handling runs on the UI dispatcher. It opens a specific
 * message when the toast carries account and message ids, and otherwise activates the current
 * window.
 */
using GalreRex.DesktopNotifications;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Services.Workers;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.DesktopNotifications;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalreRex.Organizer.Wpf.Services
{
    public class NotificationActivationListener : BaseWorkerService
    {
        private readonly ILayoutSettings layoutSettings;
        /// <summary>
        /// Lazy, so the windows manager is resolved only when the first notification is shown.
        /// </summary>
        private readonly Lazy<IWindowsManager> windowsManager;
        private readonly IDispatcher dispatcher;

        private bool activated;
        private List<Action> delayedActions = new List<Action>();

        public NotificationActivationListener(
            ILayoutSettings layoutSettings,
            Lazy<IWindowsManager> windowsManager,
            IDispatcher dispatcher,
            IToastActivator toastActivator)
        {
            this.layoutSettings = layoutSettings;
            this.windowsManager = windowsManager;
            this.dispatcher = dispatcher;
            toastActivator.Activated += ToastActivator_Activated;
        }

        protected override void ActivateInternal()
        {
            this.activated = true;
            // The queue is cleared after replay, so a later reactivation does not replay the same clicks.
            foreach (var a in this.delayedActions)
            {
                a.Invoke();
            }
            this.delayedActions.Clear();
        }

        private void ToastActivator_Activated(object sender, ActivationEventArgs e)
        {
            if (activated)
            {
                ShowNotification(e);
            }
            else
            {
                // The event args are captured, so the replay later sees the same data.
                this.delayedActions.Add(() =>
                {
                    ShowNotification(e);
                });
            }
        }

        private void ShowNotification(ActivationEventArgs e)
        {
            this.dispatcher.InvokeAsync(() =>
            {
                // The layout switches to mail first, whatever the toast data holds.
                this.layoutSettings.MainLayoutType = MainLayoutType.Mail;
                if (e.Data != null && e.Data.Any(x => x.Key == "AccountId") && e.Data.Any(x => x.Key == "MessageId"))
                {
                    var accountId = e.Data.FirstOrDefault(x => x.Key == "AccountId").Value;
                    var messageId = e.Data.FirstOrDefault(x => x.Key == "MessageId").Value;
                    // If either id fails to parse, nothing is opened and no window is activated.
                    if (int.TryParse(accountId, out int accountIdAsInt) && ulong.TryParse(messageId, out ulong messageIdParsed))
                    {
                        this.windowsManager.Value.OpenMailViewer(accountIdAsInt, messageIdParsed);
                    }
                    return;
                }
                this.windowsManager.Value.ActivateActiveWindow(null, null);
            });
        }

        protected override void DeactivateInternal()
        {
            // Later clicks are queued again until the next activation.
            this.activated = false;
        }
    }
}

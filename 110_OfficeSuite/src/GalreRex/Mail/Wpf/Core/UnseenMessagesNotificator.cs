using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core.Data;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Core
{
    /// <summary>
    /// Turns inbox mail events into toast notifications and taskbar overlay updates that the view
    /// binds to through the two interaction requests, and tells the mail shell through
    /// UnseenMessagesReceived.
    /// </summary>
    public class UnseenMessagesNotificator
    {
        private readonly ILogger logger;
        private readonly IMailApplication mailApplication;
        private readonly MiraLor.Localization.ILocalization localization;

        public InteractionRequest<Notification> ToastNotificationInteractionRequest { get; set; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> OverlayIconInteractionRequest { get; set; } = new InteractionRequest<Notification>();

        public event EventHandler UnseenMessagesReceived;

        public UnseenMessagesNotificator(ILogger logger, IMailApplication mailApplication, MiraLor.Localization.ILocalization localization)
        {
            this.logger = logger;
            this.mailApplication = mailApplication;
            this.localization = localization;

            // Removing before adding keeps the handler from being registered twice on the same
            // application; weak handlers let the application event outlive this object.
            WeakEventManager<IMailApplication, MailAccountFolderSynchronizationCompletedEventArgs>.RemoveHandler(mailApplication, nameof(IMailApplication.MailFolderSynchronizationCompleted), OnFolderSynchronizationCompleted);
            WeakEventManager<IMailApplication, MailAccountFolderSynchronizationCompletedEventArgs>.AddHandler(mailApplication, nameof(IMailApplication.MailFolderSynchronizationCompleted), OnFolderSynchronizationCompleted);
        }

        /// <summary>
        /// The localized string is used as a format pattern with the count as argument {0}, for
        /// example 3 gives a title naming three new messages.
        /// </summary>
        private void RaiseManyUnseenMessagesReceivedNotification(int unseenMessageCount)
        {
            var t = string.Format(localization.Localize("OSM_YouHaveNewMessagesNotification"), unseenMessageCount);
            var notification = new Notification
            {
                Title = t,
                Content = new DesktopNotificationContent
                {
                    Text = string.Empty,
                    NumberOfMessages = unseenMessageCount
                }
            };
            ToastNotificationInteractionRequest.Raise(notification);
        }

        /// <summary>
        /// Nothing is shown when the account or the message can no longer be found, for example
        /// after it was deleted before the batch fired.
        /// </summary>
        private void RaiseOneUnseenMessageReceivedNotification(Account account, ulong messageId)
        {
            var mailAccount = mailApplication.GetMailAccount(account);
            if (mailAccount != null)
            {
                var message = mailAccount.MailMessages.GetWithAddressesAndBodies(messageId);
                if (message != null)
                {
                    // Each sender shows its display name, or its address when the name is empty,
                    // and several senders are joined with commas.
                    var senderName = string.Join(",", message.Sender.Select(addr => addr.Name != string.Empty ? addr.Name : addr.Address));
                    var messageSubject = message.Subject;
                    var notification = new Notification
                    {
                        Title = senderName,
                        Content = new DesktopNotificationContent
                        {
                            Text = messageSubject,
                            NumberOfMessages = 1
                        }                        
                    };
                    ToastNotificationInteractionRequest.Raise(notification);
                }
            }
        }

        /// <summary>
        /// Inbox synchronization results raise toasts only when a previous sync date exists, so the
        /// first full sync of an account does not announce its whole inbox.
        /// </summary>
        private void OnFolderSynchronizationCompleted(object sender, MailAccountFolderSynchronizationCompletedEventArgs e)
        {
            if (e.FolderId == mailApplication.GetMailAccount(e.Account)?.Folders.InboxFolder?.Id)
            {
                var unseenMessageIds = e.NewMailMessageIds?.ToList() ?? new List<ulong>();
                if (e.OldSyncDate.HasValue && unseenMessageIds.Count > 0)
                {
                    if (unseenMessageIds.Count == 1)
                    {
                        RaiseOneUnseenMessageReceivedNotification(e.Account, unseenMessageIds.First());
                    }
                    else
                    {
                        RaiseManyUnseenMessagesReceivedNotification(unseenMessageIds.Count);
                    }

                    // Updates the taskbar overlay with the number of new inbox messages.
                    OverlayIconInteractionRequest.Raise(new Notification
                    {
                        Content = new DesktopNotificationContent
                        {
                            NumberOfMessages = unseenMessageIds.Count
                        }
                    });
                    UnseenMessagesReceived?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}

using GalreRex.Framework;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Core;
using GalreRex.Mail.Wpf.Core.Data;
using GalreRex.Organizer.Storage.Entities;
using GalreRex.ReactiveExtensions;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using Messages = GalreRex.Mail.Core.Messages;

namespace GalreRex.Mail.Wpf.Core
{
    /// <summary>
    /// Turns inbox mail events into toast notifications and taskbar overlay updates that the view
    /// binds to through the two interaction requests.
    /// </summary>
    public class UnseenMessagesNotificator
    {
        private readonly ILogger logger;
        private readonly IApplication mailApplication;
        private readonly MiraLor.Localization.ILocalization localization;
        private IDisposable unseenMessagesSubscription;

        public InteractionRequest<Notification> ToastNotificationInteractionRequest { get; set; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> OverlayIconInteractionRequest { get; set; } = new InteractionRequest<Notification>();

        public UnseenMessagesNotificator(ILogger logger, IApplication mailApplication, MiraLor.Localization.ILocalization localization)
        {
            this.logger = logger;
            this.mailApplication = mailApplication;
            this.localization = localization;

            // Removing before adding keeps the handler from being registered twice on the same
            // application; weak handlers let the application event outlive this object.
            WeakEventManager<IApplication, Messages.AccountFolderSynchronizationCompletedEventArgs>.RemoveHandler(mailApplication, nameof(IApplication.FolderSynchronizationCompleted), OnFolderSynchronizationCompleted);
            WeakEventManager<IApplication, Messages.AccountFolderSynchronizationCompletedEventArgs>.AddHandler(mailApplication, nameof(IApplication.FolderSynchronizationCompleted), OnFolderSynchronizationCompleted);

            WeakEventManager<IApplication, Messages.AccountUnseenMessagesCreatedEventArgs>.RemoveHandler(mailApplication, nameof(IApplication.UnseenMessagesCreated), OnRecentMessagesCreated);
            WeakEventManager<IApplication, Messages.AccountUnseenMessagesCreatedEventArgs>.AddHandler(mailApplication, nameof(IApplication.UnseenMessagesCreated), OnRecentMessagesCreated);

            // Idle arrivals into the inbox are flattened to one item per message, then batched
            // until two seconds pass with no new arrival, so a burst gives one toast and not one
            // per message.
            unseenMessagesSubscription = System.Reactive.Linq.Observable
                .FromEventPattern<Messages.AccountUnseenMessagesCreatedEventArgs>(mailApplication, nameof(IApplication.UnseenMessagesCreated))
                .Where(e => e.EventArgs.InIdle && e.EventArgs.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
                .SelectMany(m => m.EventArgs.MessageIds, (m, messageId) => new AccountMessage(m.EventArgs.Account, messageId))
                .BufferUntilCalm(TimeSpan.FromSeconds(2))
                .Where(buffer => buffer.Count > 0)
                .Catch<IList<AccountMessage>, Exception>(ex =>
                {
                    logger.Log(LogType.Status, "NewMessagesArrivedListener: Observe<UnreadMessagesCreated>");
                    logger.LogException(ex);
                    return System.Reactive.Linq.Observable.Empty<IList<AccountMessage>>();
                })
                .ObserveOnDispatcher()
                .Subscribe(accountMessages =>
                {
                    UnseenMessagesCreatedHandler(accountMessages);
                });
        }

        /// <summary>
        /// One message gives a toast with its sender and subject, more than one gives a count-only
        /// toast, and zero gives nothing.
        /// </summary>
        private void UnseenMessagesCreatedHandler(IList<AccountMessage> accountMessages)
        {
            if (accountMessages.Count() == 1)
            {
                var accountMessage = accountMessages.First();
                RaiseOneUnseenMessageReceivedNotification(accountMessage.Account, accountMessage.MessageId);
            }
            else if (accountMessages.Count() > 1)
            {
                RaiseManyUnseenMessagesReceivedNotification(accountMessages.Count());
            }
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
        private void RaiseOneUnseenMessageReceivedNotification(Account account, int messageId)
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
        private void OnFolderSynchronizationCompleted(object sender, Messages.AccountFolderSynchronizationCompletedEventArgs e)
        {
            if (e.MailFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
            {
                if (e.PreviousSyncDate.HasValue)
                {
                    if (e.UnseenMessageIds.Count() == 1)
                    {
                        RaiseOneUnseenMessageReceivedNotification(e.Account, e.UnseenMessageIds.First());
                    }
                    else if (e.UnseenMessageIds.Count() > 1)
                    {
                        RaiseManyUnseenMessagesReceivedNotification(e.UnseenMessageIds.Count());
                    }
                }
            }
        }

        /// <summary>
        /// Updates the taskbar overlay with the number of new inbox messages, but only for events
        /// that carry a sync date.
        /// </summary>
        private void OnRecentMessagesCreated(object sender, Messages.AccountUnseenMessagesCreatedEventArgs e)
        {
            if (e.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
            {
                if (e.SyncDate.HasValue)
                {
                    var notification = new Notification
                    {
                        Content = new DesktopNotificationContent
                        {
                            NumberOfMessages = e.MessageIds.Count()
                        }
                    };
                    OverlayIconInteractionRequest.Raise(notification);
                }
            }
        }

        private class AccountMessage
        {
            public AccountMessage(Organizer.Storage.Entities.Account account, int messageId)
            {
                MessageId = messageId;
                Account = account;
            }

            public int MessageId { get; private set; }

            public Organizer.Storage.Entities.Account Account { get; private set; }
        }
    }
}

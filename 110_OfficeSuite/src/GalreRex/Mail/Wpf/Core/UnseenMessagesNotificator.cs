/*
 * Listens to mail application events through weak handlers and a reactive pipeline, and raises
 * toast and overlay requests from them. Idle inbox arrivals are flattened to one item per message,
 * grouped by BufferUntilCalm with a two-second span, and raised on the dispatcher as a single
 * toast: sender and subject for one message, a localized count for several. Inbox synchronization
 * completions raise the same toasts for their new ids, but only when an old sync date is present.
 * Unseen-message events that carry a sync date update the overlay count and raise
 * UnseenMessagesReceived.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core.Data;
using OfficeSuite.ReactiveExtensions;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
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
        /// <summary>
        /// Holds the subscription to the idle inbox pipeline built in the constructor.
        /// </summary>
        private IDisposable unseenMessagesSubscription;

        /// <summary>
        /// Raising reaches only handlers attached to the current instance, so assigning a new
        /// request detaches anything bound to the old one.
        /// </summary>
        public InteractionRequest<Notification> ToastNotificationInteractionRequest { get; set; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> OverlayIconInteractionRequest { get; set; } = new InteractionRequest<Notification>();

        public event EventHandler UnseenMessagesReceived;

        public UnseenMessagesNotificator(ILogger logger, IMailApplication mailApplication, MiraLor.Localization.ILocalization localization)
        {
            this.logger = logger;
            this.mailApplication = mailApplication;
            this.localization = localization;

            // Removing before adding keeps one registration per handler; the weak manager keeps
            // the application from holding this object alive through these handlers.
            WeakEventManager<IMailApplication, MailAccountFolderSynchronizationCompletedEventArgs>.RemoveHandler(mailApplication, nameof(IMailApplication.MailFolderSynchronizationCompleted), OnFolderSynchronizationCompleted);
            WeakEventManager<IMailApplication, MailAccountFolderSynchronizationCompletedEventArgs>.AddHandler(mailApplication, nameof(IMailApplication.MailFolderSynchronizationCompleted), OnFolderSynchronizationCompleted);

            WeakEventManager<IMailApplication, AccountUnseenMessagesCreatedEventArgs>.RemoveHandler(mailApplication, nameof(IMailApplication.UnseenMessagesCreated), OnRecentMessagesCreated);
            WeakEventManager<IMailApplication, AccountUnseenMessagesCreatedEventArgs>.AddHandler(mailApplication, nameof(IMailApplication.UnseenMessagesCreated), OnRecentMessagesCreated);

            // A separate strong subscription to UnseenMessagesCreated. Where keeps idle events
            // into the inbox, and SelectMany turns each event into one AccountMessage per id, so
            // an event with ids 5 and 6 yields two items.
            unseenMessagesSubscription = System.Reactive.Linq.Observable
                .FromEventPattern<AccountUnseenMessagesCreatedEventArgs>(mailApplication, nameof(IMailApplication.UnseenMessagesCreated))
                .Where(e => e.EventArgs.InIdle && e.EventArgs.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
                .SelectMany(m => m.EventArgs.MessageIds, (m, messageId) => new AccountMessage(m.EventArgs.Account, messageId))
                .BufferUntilCalm(TimeSpan.FromSeconds(2))
                .Where(buffer => buffer.Count > 0)
                .Catch<IList<AccountMessage>, Exception>(ex =>
                {
                    // After an error is logged the pipeline is replaced by an empty one, which
                    // completes the subscription, so later idle arrivals raise no toasts.
                    logger.Log(LogType.Status, "NewMessagesArrivedListener: Observe<UnreadMessagesCreated>");
                    logger.LogException(ex);
                    return System.Reactive.Linq.Observable.Empty<IList<AccountMessage>>();
                })
                .ObserveOnDispatcher()
                .Subscribe(accountMessages =>
                {
                    // Runs on the dispatcher of the thread that ran the constructor, because of
                    // ObserveOnDispatcher.
                    UnseenMessagesCreatedHandler(accountMessages);
                });
        }

        /// <summary>
        /// A buffer of one message shows that message, a larger buffer shows only the count, and an
        /// empty list raises nothing.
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

        private void RaiseManyUnseenMessagesReceivedNotification(int unseenMessageCount)
        {
            // The localized format receives the count as its argument, e.g. 3 when three messages
            // arrived together.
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
        /// Nothing is raised when the account or the message cannot be found.
        /// </summary>
        private void RaiseOneUnseenMessageReceivedNotification(Account account, ulong messageId)
        {
            var mailAccount = mailApplication.GetMailAccount(account);
            if (mailAccount != null)
            {
                var message = mailAccount.MailMessages.GetWithAddressesAndBodies(messageId);
                if (message != null)
                {
                    // Senders with an empty name show their address, and several senders are
                    // joined by commas, so a named sender plus an unnamed one gives the name, a
                    // comma, then the address.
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

        private void OnFolderSynchronizationCompleted(object sender, MailAccountFolderSynchronizationCompletedEventArgs e)
        {
            // The right side is null when the account or its inbox cannot be found.
            if (e.FolderId == mailApplication.GetMailAccount(e.Account)?.Folders.InboxFolder?.Id)
            {
                // A null id list counts as empty and raises nothing.
                var unseenMessageIds = e.NewMailMessageIds?.ToList() ?? new List<ulong>();
                // An event without an old sync date raises no toast, whatever its count.
                if (e.OldSyncDate.HasValue)
                {
                    if (unseenMessageIds.Count == 1)
                    {
                        RaiseOneUnseenMessageReceivedNotification(e.Account, unseenMessageIds.First());
                    }
                    else if (unseenMessageIds.Count > 1)
                    {
                        RaiseManyUnseenMessagesReceivedNotification(unseenMessageIds.Count);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the taskbar overlay with the number of new inbox messages, but only for events
        /// that carry a sync date, and tells the mail shell.
        /// </summary>
        private void OnRecentMessagesCreated(object sender, AccountUnseenMessagesCreatedEventArgs e)
        {
            // Unlike the idle pipeline, this handler does not check InIdle, so it runs for every
            // inbox event it receives.
            if (e.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
            {
                // NumberOfMessages counts the ids in this event alone, not a running total.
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
                    UnseenMessagesReceived?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Carries one message id with its account through the buffered pipeline.
        /// </summary>
        private class AccountMessage
        {
            public AccountMessage(Account account, ulong messageId)
            {
                MessageId = messageId;
                Account = account;
            }

            public ulong MessageId { get; private set; }

            public Account Account { get; private set; }
        }
    }
}

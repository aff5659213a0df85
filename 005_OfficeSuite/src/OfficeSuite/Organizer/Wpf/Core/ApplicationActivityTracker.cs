/*
 * Keeps an in-memory list of activity notices raised by the mail application and its accounts, and
 * tells listeners through events whenever a notice is added or removed. The constructor subscribes
 * to application-level events and to per-account mail events. Notices enter through the activity
 * event or a quota check. They leave when the related message is sent, moved out of the outbox or
 * deleted, when the account is removed or reconnects, or when Clear is called. Failed-send notices
 * also raise their own pair of events, so outbox views can follow them separately.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Wpf.Core
{
    internal class ApplicationActivityTracker : IApplicationActivityTracker
    {
        private readonly IMailApplication application;
        private readonly IDispatcher dispatcher;
        private readonly IApplicationSettingsService applicationSettingsService;
        /// <summary>
        /// Not locked; the handlers and public members that call dispatcher.VerifyAccess rely on
        /// running on the dispatcher thread.
        /// </summary>
        private readonly List<ActivityInfo> activities = new List<ActivityInfo>();
        /// <summary>
        /// Accounts that already got a low-space notice. Entries are only ever added, so each
        /// account gets at most one such notice for the tracker's lifetime.
        /// </summary>
        private List<Account> raisedLowSpaceEventsForAccounts = new List<Account>();

        public ApplicationActivityTracker(IMailApplication application, IDispatcher dispatcher, IApplicationSettingsService applicationSettingsService)
        {
            this.application = application;
            this.dispatcher = dispatcher;
            this.applicationSettingsService = applicationSettingsService;

            application.ActivityEvent += ActivityEventHandler;
            application.MailQuotaUpdated += Application_MailQuotaUpdated;
            application.MessageSent += Application_MessageSent;
            application.AccountAdded += Application_AccountAdded;
            application.AccountRemoved += Application_AccountRemoved;

            // Accounts added later are hooked in Application_AccountAdded.
            foreach (Account account in application.UserAccounts)
            {
                IMailAccount? mailAccount = application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    mailAccount.MailMessagesUpdated += MailAccount_MailMessagesUpdated;
                    mailAccount.MailMessagesDeleted += MailAccount_MailMessagesDeleted;
                    mailAccount.NetworkStatusChanged += MailAccount_NetworkStatusChanged;
                }
            }
        }

        public event EventHandler<ActivityAddedEventArgs>? ActivityAdded;

        public event EventHandler<ActivityAddedEventArgs>? ActivityRemoved;

        public event EventHandler<ActivityAddedEventArgs>? FailedOutboxMessageActivityAdded;

        public event EventHandler<ActivityAddedEventArgs>? FailedOutboxMessageActivityRemoved;

        private void ActivityEventHandler(object? sender, ActivityInfo e)
        {
            dispatcher.VerifyAccess();

            // The sender supplies the account and mail address when it is an account object; for
            // any other sender, both are recorded as null.
            AddActivity(e, (sender as OfficeSuite.Organizer.Core.IAccount)?.Account, (sender as IMailAccount)?.MailAddress);
        }

        private void Application_MailQuotaUpdated(object? sender, MailAccountQuotaUpdated e)
        {
            dispatcher.VerifyAccess();

            if (raisedLowSpaceEventsForAccounts.Contains(e.Account))
            {
                return;
            }

            if (e.Quota.StorageSize == null)
            {
                return;
            }

            if (e.Quota.StorageLimit == null)
            {
                return;
            }

            // Example: 900 units used of a 1000 limit gives 0.9. With a ratio setting of 0.9 the
            // check below does not return and the notice is raised, while 899 used gives 0.899 and
            // returns.
            double ratio = applicationSettingsService.GetValue(ApplicationSettingsDefinitions.LowSpaceWarningRatio);

            if ((double)e.Quota.StorageSize.Value / e.Quota.StorageLimit.Value < ratio)
            {
                return;
            }

            var activityInfo = new ActivityInfo(Activity.LowServerSpace, ActivityType.Info);

            IMailAccount? mailAccount = application.GetAccount<IMailAccount>(e.Account);
            
            AddActivity(
                activityInfo,
                mailAccount?.Account,
                mailAccount?.MailAddress);

            // Recorded after the notice, so later quota updates for this account return at the
            // first check.
            raisedLowSpaceEventsForAccounts.Add(e.Account);
        }

        private void Application_MessageSent(object? sender, AccountMessageSentEventArgs e)
        {
            // Matches any activity kind by account and message id, and removes only the first
            // match.
            ActivityInfo? activity = activities.FirstOrDefault(x => x.Account == e.Account && x.MessageId == e.MessageId);
            if (activity != null)
            {
                RemoveActivity(activity);
            }
        }

        private void Application_AccountAdded(object? sender, AccountEventArgs e)
        {
            IMailAccount? account = application.GetAccount<IMailAccount>(e.Account);
            if (account != null)
            {
                account.MailMessagesUpdated += MailAccount_MailMessagesUpdated;
                account.MailMessagesDeleted += MailAccount_MailMessagesDeleted;
                account.NetworkStatusChanged += MailAccount_NetworkStatusChanged;
            }
        }

        private void Application_AccountRemoved(object? sender, AccountEventArgs e)
        {
            // Copied to a list first because RemoveActivity changes activities, and changing a
            // List<T> while enumerating it throws.
            var accountActivities = activities.Where(x => x.Account == e.Account).ToList();
            foreach (ActivityInfo activity in accountActivities)
            {
                RemoveActivity(activity);
            }
        }

        private void MailAccount_MailMessagesUpdated(object? sender, MailMessagesModifications e)
        {
            // Only folder changes matter: a message whose folder is no longer the outbox has left
            // it, so its failed-send notice is dropped, while messages still in the outbox keep
            // theirs.
            if (e.AnyHasColumn(MailMessageSummaryColumn.FolderId))
            {
                // Nothing is done when the sender is not a mail account or has no outbox folder.
                Folder? outbox = (sender as IMailAccount)?.Folders.OutboxFolder;
                if (outbox != null)
                {
                    ulong outboxId = outbox.Id;

                    foreach (MailMessageSummary message in e.Items)
                    {
                        if (message.FolderId != outboxId)
                        {
                            ActivityInfo? failedOutboxMessageActivity = GetActivity(Activity.MessageSendFailed, message.Account, message.Id);
                            if (failedOutboxMessageActivity != null)
                            {
                                RemoveActivity(failedOutboxMessageActivity);
                            }
                        }
                    }
                }
            }
        }

        private void MailAccount_MailMessagesDeleted(object? sender, MailMessagesDeleted e)
        {
            foreach (IMailMessageSummaryLight message in e.Messages)
            {
                // Each deleted message loses its failed-send notice, if it has one.
                ActivityInfo? failedOutboxMessageActivity = GetActivity(Activity.MessageSendFailed, message.Account, message.Id);
                if (failedOutboxMessageActivity != null)
                {
                    RemoveActivity(failedOutboxMessageActivity);
                }
            }
        }

        private void MailAccount_NetworkStatusChanged(object? sender, EventArgs e)
        {
            // On reconnecting, all authentication-failure notices for that account are removed;
            // the snapshot lets RemoveActivity change the list during the loop.
            if (sender is IAccount account && account.NetworkStatus == NetworkStatus.Connected)
            {
                foreach (ActivityInfo activity in activities.Where(x => x.Activity == Activity.ConnectionAuthenticationFailed && x.Account == account.Account).ToList())
                {
                    RemoveActivity(activity);
                }
            }
        }

        /// <summary>
        /// Fills in the account and address on the caller's ActivityInfo object before storing it.
        /// It then raises ActivityAdded and, for failed sends, FailedOutboxMessageActivityAdded, in
        /// that order.
        /// </summary>
        private void AddActivity(ActivityInfo activityInfo, Account? account, string? mailAddress)
        {
            if (CanAddActivity(activityInfo))
            {
                activityInfo.MailAddress = mailAddress;
                activityInfo.Account = account;

                activities.Add(activityInfo);
                ActivityAdded?.Invoke(this, new ActivityAddedEventArgs() { ActivityInfo = activityInfo });

                if (activityInfo.Activity == Activity.MessageSendFailed)
                {
                    FailedOutboxMessageActivityAdded?.Invoke(this, new ActivityAddedEventArgs() { ActivityInfo = activityInfo });
                }
            }
        }

        /// <summary>
        /// Only failed-send notices can be refused. One is refused when a stored failed-send notice
        /// already has the same MessageId, whatever its account; every other kind is accepted,
        /// duplicates included.
        /// </summary>
        private bool CanAddActivity(ActivityInfo activityInfo)
        {
            bool result = true;

            if (activityInfo.Activity == Activity.MessageSendFailed)
            {
                if (activities.FirstOrDefault(x => x.Activity == Activity.MessageSendFailed && x.MessageId == activityInfo.MessageId) != null)
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Listeners are told after the list has changed; for failed sends, the outbox-specific
        /// event follows ActivityRemoved.
        /// </summary>
        private void RemoveActivity(ActivityInfo activityInfo)
        {
            activities.Remove(activityInfo);
            ActivityRemoved?.Invoke(this, new ActivityAddedEventArgs() { ActivityInfo = activityInfo });

            if (activityInfo.Activity == Activity.MessageSendFailed)
            {
                FailedOutboxMessageActivityRemoved?.Invoke(this, new ActivityAddedEventArgs() { ActivityInfo = activityInfo });
            }
        }

        private ActivityInfo? GetActivity(Activity activity, Account account, ulong messageId)
        {
            return activities.FirstOrDefault(x => x.Activity == activity && x.Account == account && x.MessageId == messageId);
        }

        /// <summary>
        /// Returns the live list itself, not a copy, so callers see later changes and must not keep
        /// enumerating it across an add or remove.
        /// </summary>
        public IEnumerable<ActivityInfo> GetActivities()
        {
            dispatcher.VerifyAccess();

            return activities;
        }

        /// <summary>
        /// A null array returns everything and an empty array matches nothing. The filter is lazy
        /// and runs against the live list each time the result is enumerated.
        /// </summary>
        public IEnumerable<ActivityInfo> GetActivities(params ActivityType[] types)
        {
            dispatcher.VerifyAccess();

            if (types == null)
            {
                return activities;
            }

            return activities.Where(a => types.Contains(a.Type));
        }

        public int GetActivitiesCount()
        {
            return activities.Count;
        }

        public void Clear(ActivityType activityType)
        {
            dispatcher.VerifyAccess();

            // The snapshot keeps removals from disturbing the enumeration.
            foreach (var activityInfo in activities.Where(x => x.Type == activityType).ToList())
            {
                RemoveActivity(activityInfo);
            }
        }

        public IEnumerable<AccountItem> GetFailedOutboxMessages()
        {
            // Lazy projection over the live list. Each failed-send notice is expected to carry a
            // MessageId, and the ulong id is cast to int for AccountItem.
            return activities.Where(x => x.Activity == Activity.MessageSendFailed).Select(x => new AccountItem(x.Account, (int)x.MessageId!.Value));
        }
    }
}

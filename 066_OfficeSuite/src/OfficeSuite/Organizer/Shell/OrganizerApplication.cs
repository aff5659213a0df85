namespace OfficeSuite.Organizer.Shell
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Calendar.Core.EventArguments;
    using OfficeSuite.Calendar.Core.Messages;
    using OfficeSuite.Contacts.Core;
    using OfficeSuite.Contacts.Core.EventArguments;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Mail.Core.EventArguments;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.Enums;
    using OfficeSuite.Organizer.Core.EventArguments;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Core.Messages;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using AccountFolderSynchronizationCompletedEventArgs = OfficeSuite.Organizer.Core.EventArguments.AccountFolderSynchronizationCompletedEventArgs;
    using AccountMessageSentEventArgs = OfficeSuite.Mail.Core.Messages.AccountMessageSentEventArgs;
    using CertificateValidationErrorEventArgs = OfficeSuite.Organizer.Common.EventArguments.CertificateValidationErrorEventArgs;
    using ICalendarEvent = OfficeSuite.Organizer.Core.Interfaces.ICalendarEvent;
    using IAttendee = OfficeSuite.Organizer.Core.Interfaces.IAttendee;
    using MailAccountFolderSynchronizationCompletedEventArgs = OfficeSuite.Mail.Core.Messages.MailAccountFolderSynchronizationCompletedEventArgs;
    using MailAccountQuotaUpdated = OfficeSuite.Mail.Core.Messages.MailAccountQuotaUpdated;
    using MailMessagesRebuilt = OfficeSuite.Mail.Core.Messages.MailMessagesRebuilt;

    /// <summary>
    /// The Organizer's one application object: RegistrationExtensions registers it as a singleton and hands it
    /// out as IApplication, IMailApplication, ICalendarApplication, IContactsApplication and IApplicationState.
    /// It keeps the organizer accounts (one per Account, made by the factory that the account registrations
    /// give) in an OrganizerAccountsList, owned by the thread that creates it, and forwards the account-wide
    /// jobs to them. Written for the Organizer's start; no part held it.
    /// </summary>
    public sealed class OrganizerApplication : IMailApplication, ICalendarApplication, IContactsApplication, IApplicationState
    {
        private readonly ILogger logger;
        private readonly Func<Account, IOrganizerAccount> organizerAccountFactory;
        private readonly IApplicationSettingsService applicationSettingsService;
        private readonly Lazy<IMailCompositionService> mailComposition;
        private readonly OfficeSuite.Organizer.Storage.Data.IAppStoreDbContext appStore;
        private readonly IStorageManager storageManager;
        private readonly Func<Account, IOrganizerAccountConfigurator> accountConfiguratorFactory;
        private readonly OfficeSuite.Organizer.Storage.IMigrationResultHandler migrationResultHandler;
        private readonly OfficeSuite.Organizer.Core.Interfaces.IIgnoredEmailAddressesService ignoredEmailAddresses;
        private readonly OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings;
        private readonly OfficeSuite.Organizer.Common.Interfaces.IUserManager userManager;
        private readonly OrganizerAccountsList accounts = new OrganizerAccountsList(Thread.CurrentThread.ManagedThreadId);
        private readonly List<Account> invalidAccounts = new List<Account>();
        private Account defaultAccount;
        private int hasShutdownStarted;

        public OrganizerApplication(
            ILogger logger,
            IApplicationSettings settings,
            ISignatureService signatures,
            Lazy<IMailCompositionService> mailComposition,
            Func<Account, IOrganizerAccount> organizerAccountFactory,
            IApplicationSettingsService applicationSettingsService,
            OfficeSuite.Organizer.Storage.Data.IAppStoreDbContext appStore,
            IStorageManager storageManager,
            Func<Account, IOrganizerAccountConfigurator> accountConfiguratorFactory,
            OfficeSuite.Organizer.Storage.IMigrationResultHandler migrationResultHandler,
            OfficeSuite.Organizer.Core.Interfaces.IIgnoredEmailAddressesService ignoredEmailAddresses,
            OfficeSuite.Organizer.Configuration.IGlobalSettings globalSettings = null,
            OfficeSuite.Organizer.Common.Interfaces.IUserManager userManager = null)
        {
            this.globalSettings = globalSettings;
            this.userManager = userManager;
            this.migrationResultHandler = migrationResultHandler;
            this.ignoredEmailAddresses = ignoredEmailAddresses;
            this.applicationSettingsService = applicationSettingsService;
            this.appStore = appStore;
            this.storageManager = storageManager;
            this.accountConfiguratorFactory = accountConfiguratorFactory;
            this.logger = logger;
            this.Settings = settings;
            this.Signatures = signatures;
            this.mailComposition = mailComposition;
            this.organizerAccountFactory = organizerAccountFactory;
        }

        #region Events
        public event EventHandler<AccountAuthenticationErrorEventArgs> AccountAuthenticationError;
        public event EventHandler<AccountEventArgs> AccountPositionChanged;
        public event EventHandler<AccountEventArgs> AccountAdded;
        public event EventHandler<AccountEventArgs> AccountRemoving;
        public event EventHandler<AccountEventArgs> AccountRemoved;
        public event EventHandler<DefaultAccountChangedEventArgs> DefaultAccountChanged;
        public event EventHandler<StorageManagerEventArgs> StorageManagerError;
        public event EventHandler<AccountEventArgs> IsSynchronizingChanged;
        public event EventHandler<EventArgs> DateChanged;
        public event EventHandler<EventArgs> ApplicationOfflineReasonChanged;
        public event EventHandler ShutdownStarting;
        public event EventHandler<AccountStatusChangedEventArgs> AccountOperationStatusChanged;
        public event EventHandler<AccountStatusChangedEventArgs> AccountNetworkStatusChanged;
        public event EventHandler<EventArgs> IsOnlineChanged;
        public event EventHandler<AccountServerBusy> ServerBusyChanged;

        public event EventHandler<CertificateValidationErrorEventArgs> MailAccountCertificateValidationError;
        public event EventHandler<MailAccountFolderSynchronizationCompletedEventArgs> MailFolderSynchronizationCompleted;
        public event EventHandler<OfficeSuite.Mail.Core.Messages.AccountUnseenMessagesCreatedEventArgs> UnseenMessagesCreated;
        public event EventHandler<ActivityInfo> ActivityEvent;
        public event EventHandler<MeetingCreatedAction> MeetingCreated;
        public event EventHandler<MeetingUpdatedAction> MeetingUpdated;
        public event EventHandler<MeetingDeletedAction> MeetingDeleted;
        public event EventHandler<AccountMessageFlagsChangedEventArgs> MessageFlagsChanged;
        public event EventHandler<MailAccountQuotaUpdated> MailQuotaUpdated;
        public event EventHandler<AccountMessageSentEventArgs> MessageSent;
        public event EventHandler<AcountMailMessagesUpdated> MailMessagesUpdated;
        public event EventHandler<MailMessagesRebuilt> MailMessagesRebuilt;

        public event EventHandler<CalendarOperationSuccessfullyExecutedEventArgs> CalendarOperationSuccessfullyExecuted;
        public event EventHandler<CalendarSynchronizationCompletedAction> CalendarSynchronizationCompleted;
        public event EventHandler<AccountFolderSynchronizationCompletedEventArgs> CalendarFolderSynchronizationCompleted;
        public event EventHandler<CalendarAlarmsTriggeredAction> AlarmsTriggered;
        public event EventHandler<CalendarAlarmsUpdatedEventArgs> AlarmsUpdated;
        public event EventHandler<CalendarAlarmsRemovedEventArgs> AlarmsRemoved;

        public event EventHandler<ContactCreatedEventArgs> ContactCreated;
        public event EventHandler<ContactUpdatedEventArgs> ContactUpdated;
        public event EventHandler<ContactDeletedEventArgs> ContactDeleted;
        public event EventHandler<GroupCreatedEventArgs> GroupCreated;
        public event EventHandler<GroupUpdatedEventArgs> GroupUpdated;
        public event EventHandler<GroupDeletedEventArgs> GroupDeleted;
        public event EventHandler<ContactsSynchronizationCompletedAction> ContactsSynchronizationCompleted;
        public event EventHandler<AccountFolderSynchronizationCompletedEventArgs> ContactsFolderSynchronizationCompleted;
        #endregion

        public IApplicationSettings Settings { get; }

        public ISignatureService Signatures { get; }

        /// <summary>
        /// Made when first asked for: the composition service itself takes the application.
        /// </summary>
        public IMailCompositionService MailComposition => mailComposition?.Value;

        public bool HasShutdownStarted => Volatile.Read(ref hasShutdownStarted) == 1;

        public bool IsOnline { get; private set; }

        public ApplicationOfflineReason ApplicationOfflineReason { get; private set; } = ApplicationOfflineReason.NoGoOnlineAttempt;

        public IEnumerable<Account> AllAccounts => accounts.Select(a => a.Account).ToList();

        public IEnumerable<Account> UserAccounts => accounts.UserAccounts.Select(a => a.Account).ToList();

        public IEnumerable<Account> InvalidAccounts => invalidAccounts.ToList();

        public IEnumerable<Account> AccountsToMigrate => Enumerable.Empty<Account>();

        public Account TempAccount => accounts.FirstOrDefault(a => a.IsTemp)?.Account;

        /// <summary>
        /// Setting an account that is already the default raises nothing; a new default's Guid is stored as
        /// the application's DefaultAccountGuid setting (which OrganizerAccount reads for the account order).
        /// </summary>
        public Account DefaultAccount
        {
            get => defaultAccount;
            set
            {
                if (defaultAccount == value)
                    return;

                applicationSettingsService?.SetValue(ApplicationSettingsDefinitions.DefaultAccountGuid, value?.Guid ?? ApplicationSettingsDefinitions.DefaultAccountGuid.DefaultValue);
                ChangeDefaultAccount(value);
            }
        }

        private void ChangeDefaultAccount(Account value)
        {
            Account previous = defaultAccount;
            defaultAccount = value;
            DefaultAccountChanged?.Invoke(this, new DefaultAccountChangedEventArgs { Account = value, PreviousDefaultAccount = previous });
        }

        public void SetEnvironmentInfo(EnvironmentInfo environmentInfo)
        {
            EnvironmentInfo = environmentInfo;
        }

        internal EnvironmentInfo EnvironmentInfo { get; private set; }

        #region Accounts
        /// <summary>
        /// Creates the account's organizer account, loads it and adds it in its order; the user account whose Guid
        /// is the stored default becomes the default one, and until it comes the first user account (stored only
        /// when no default is stored yet).
        /// </summary>
        public void AddAccount(Account account)
        {
            if (FindOrganizerAccount(account) != null)
                return;

            Add(organizerAccountFactory(account));
        }

        private void Add(IOrganizerAccount organizerAccount, bool run = false)
        {
            Account account = organizerAccount.Account;
            organizerAccount.Load();
            // A new account makes its local folders before the trees that AccountAdded reaches build its root node.
            if (run)
                organizerAccount.Run();
            accounts.Add(organizerAccount);

            IMailAccount mailAccount = organizerAccount.GetAccount<IMailAccount>();
            if (mailAccount != null)
            {
                mailAccount.FolderSynchronizationCompleted += MailAccount_FolderSynchronizationCompleted;
                mailAccount.UnseenMessagesCreated += MailAccount_UnseenMessagesCreated;
                mailAccount.CertificateValidationError += MailAccount_CertificateValidationError;
            }

            ForwardCalendarAndContactsEvents(organizerAccount);

            AccountAdded?.Invoke(this, new AccountEventArgs { Account = account });

            if (organizerAccount.IsLocal || organizerAccount.IsTemp)
                return;

            string storedDefaultGuid = applicationSettingsService?.GetValue(ApplicationSettingsDefinitions.DefaultAccountGuid);
            if (account.Guid == storedDefaultGuid || (DefaultAccount == null && string.IsNullOrEmpty(storedDefaultGuid)))
                DefaultAccount = account;
            else if (DefaultAccount == null)
                ChangeDefaultAccount(account);
        }

        public async Task RemoveAccountAsync(Account account)
        {
            IOrganizerAccount organizerAccount = FindOrganizerAccount(account);
            if (organizerAccount == null)
                return;

            AccountRemoving?.Invoke(this, new AccountEventArgs { Account = account });

            IMailAccount mailAccount = organizerAccount.GetAccount<IMailAccount>();
            if (mailAccount != null)
            {
                mailAccount.FolderSynchronizationCompleted -= MailAccount_FolderSynchronizationCompleted;
                mailAccount.UnseenMessagesCreated -= MailAccount_UnseenMessagesCreated;
                mailAccount.CertificateValidationError -= MailAccount_CertificateValidationError;
            }

            await organizerAccount.StopLocalServicesAsync();
            await organizerAccount.ShutdownAsync();
            accounts.Remove(organizerAccount);
            invalidAccounts.Remove(account);

            if (DefaultAccount == account)
                DefaultAccount = accounts.UserAccounts.FirstOrDefault()?.Account;

            AccountRemoved?.Invoke(this, new AccountEventArgs { Account = account });
        }

        public async Task DeleteAccount(Account account)
        {
            IOrganizerAccount organizerAccount = FindOrganizerAccount(account);
            if (organizerAccount == null)
                return;

            await organizerAccount.DeleteAccountCredentialsAsync();
            await RemoveAccountAsync(account);
            await organizerAccount.DisconnectFromDatabaseAsync();
        }

        /// <summary>
        /// A mail folder's completed sync, with its unseen count and new messages, is told as the account's.
        /// </summary>
        private void MailAccount_FolderSynchronizationCompleted(object sender, OfficeSuite.Mail.Core.Messages.MailFolderSynchronizationCompleted e)
            => MailFolderSynchronizationCompleted?.Invoke(this, new MailAccountFolderSynchronizationCompletedEventArgs(((IMailAccount)sender).Account, e));

        /// <summary>
        /// A mail account's unseen messages delivered since its folder's previous sync are told as the application's.
        /// </summary>
        private void MailAccount_UnseenMessagesCreated(object sender, OfficeSuite.Mail.Core.Messages.AccountUnseenMessagesCreatedEventArgs e)
            => UnseenMessagesCreated?.Invoke(this, e);

        /// <summary>
        /// A mail account's untrusted server certificate is told as the application's, with the account as its sender.
        /// </summary>
        private void MailAccount_CertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            try
            {
                MailAccountCertificateValidationError?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// The account's calendar and contacts events are told as the application's, each with the account; the
        /// calendar's invitation mails go out through the account's mail.
        /// </summary>
        private void ForwardCalendarAndContactsEvents(IOrganizerAccount organizerAccount)
        {
            Account account = organizerAccount.Account;
            ICalendarAccount calendarAccount = organizerAccount.GetAccount<ICalendarAccount>();
            if (calendarAccount != null)
            {
                calendarAccount.CalendarOperationSuccessfullyExecuted += (s, e) => CalendarOperationSuccessfullyExecuted?.Invoke(this, e);
                calendarAccount.SynchronizationCompleted += (s, e) => CalendarSynchronizationCompleted?.Invoke(this,
                    new CalendarSynchronizationCompletedAction { Account = account, PreviousSyncDateUtc = e.PreviousSyncDateUtc, SyncDateUtc = e.SyncDateUtc });
                calendarAccount.FolderSynchronizationCompleted += (s, e) => CalendarFolderSynchronizationCompleted?.Invoke(this, new AccountFolderSynchronizationCompletedEventArgs(account, e));
                calendarAccount.AlarmsTriggered += (s, e) => AlarmsTriggered?.Invoke(this, e);
                calendarAccount.AlarmsUpdated += (s, e) => AlarmsUpdated?.Invoke(this, new CalendarAlarmsUpdatedAction { Account = account, Alarms = e.Alarms });
                calendarAccount.AlarmsRemoved += (s, e) => AlarmsRemoved?.Invoke(this, new CalendarAlarmsRemovedAction { Account = account, AlarmIdentifiers = e.AlarmIdentifiers });
                calendarAccount.InvitationEmailCreated += (s, e) => SendInvitationEmailAsync(account, e.EmailData).Forget(logger);
            }

            IContactsAccount contactsAccount = organizerAccount.GetAccount<IContactsAccount>();
            if (contactsAccount != null)
            {
                contactsAccount.ContactCreated += (s, e) => ContactCreated?.Invoke(this, e);
                contactsAccount.ContactUpdated += (s, e) => ContactUpdated?.Invoke(this, e);
                contactsAccount.ContactDeleted += (s, e) => ContactDeleted?.Invoke(this, e);
                contactsAccount.GroupCreated += (s, e) => GroupCreated?.Invoke(this, e);
                contactsAccount.GroupUpdated += (s, e) => GroupUpdated?.Invoke(this, e);
                contactsAccount.GroupDeleted += (s, e) => GroupDeleted?.Invoke(this, e);
                contactsAccount.SynchronizationCompleted += (s, e) => ContactsSynchronizationCompleted?.Invoke(this,
                    new ContactsSynchronizationCompletedAction { Account = account, PreviousSyncDateUtc = e.PreviousSyncDateUtc, SyncDateUtc = e.SyncDateUtc });
                contactsAccount.FolderSynchronizationCompleted += (s, e) => ContactsFolderSynchronizationCompleted?.Invoke(this, new AccountFolderSynchronizationCompletedEventArgs(account, e));
            }
        }

        /// <summary>
        /// A calendar's request, update, cancellation, reply or counter-proposal mail is built as a message of the
        /// account's mail, put in its outbox and sent; an account with no mail or no outbox sends nothing.
        /// </summary>
        private async Task SendInvitationEmailAsync(Account account, EmailData emailData)
        {
            IMailAccount mailAccount = GetAccount<IMailAccount>(account);
            var outbox = mailAccount?.Folders.OutboxFolder;
            if (outbox == null)
            {
                logger.LogError($"The invitation mail \"{emailData.Subject}\" has no outbox to go out from.");
                return;
            }

            var message = MailComposition.BuildMessage(account, emailData);
            message.FolderId = outbox.Id;
            mailAccount.MailMessages.SaveMessage(message);
            await mailAccount.SendOutboxMessages();
        }

        public IOrganizerAccount GetAccount(Account account) => FindOrganizerAccount(account);

        public TAccount GetAccount<TAccount>(Account account) where TAccount : class, IAccount
            => FindOrganizerAccount(account)?.GetAccount<TAccount>();

        public TAccount GetAccount<TAccount>(int accountId) where TAccount : class, IAccount
            => accounts.FirstOrDefault(a => a.Account.Id == accountId)?.GetAccount<TAccount>();

        public TAccount GetTempAccount<TAccount>() where TAccount : class, IAccount
            => accounts.FirstOrDefault(a => a.IsTemp)?.GetAccount<TAccount>();

        public int GetAccountPosition<TAccount>(Account account) where TAccount : class, IAccount
            => accounts.PositionOf<TAccount>(account);

        public void MoveAccountAtPosition(Account account, int index)
        {
            IOrganizerAccount organizerAccount = FindOrganizerAccount(account);
            if (organizerAccount != null && accounts.MoveAccountAt(organizerAccount, index))
                AccountPositionChanged?.Invoke(this, new AccountEventArgs { Account = account });
        }

        public Common.Enums.AccountType GetAccountType(Account account) => FindOrganizerAccount(account).AccountType;

        public IEnumerable<TAccount> GetAccounts<TAccount>() where TAccount : class, IAccount
            => accounts.Select(a => a.GetAccount<TAccount>()).Where(a => a != null).ToList();

        /// <summary>
        /// The user accounts come first, then the local and temporary ones.
        /// </summary>
        public IEnumerable<Account> GetAccounts()
        {
            List<Account> userAccounts = UserAccounts.ToList();
            return userAccounts.Concat(AllAccounts.Where(a => !userAccounts.Contains(a))).ToList();
        }

        public IMailAccount GetMailAccount(Account account) => GetAccount<IMailAccount>(account);

        public string GetMailAddress(Account account) => GetMailAccount(account)?.MailAddress;

        public Account GetAccountByEmailAddress(string emailAddress)
            => GetAccounts<IMailAccount>()
                .FirstOrDefault(a => string.Equals(a.MailAddress, emailAddress, StringComparison.OrdinalIgnoreCase))?.Account;

        public IEnumerable<string> GetAllEmailAddresses()
            => GetAccounts<IMailAccount>().Select(a => a.MailAddress).Where(a => !string.IsNullOrEmpty(a)).ToList();

        public (string bearer, string emailAddress) GetMailAccountInformation(Account account)
            => (null, GetMailAddress(account));

        public string GetMailDisplayName(Account account) => GetMailAddress(account);

        public string GetMailDisplayName(string emailAddress) => emailAddress;

        private IOrganizerAccount FindOrganizerAccount(Account account)
            => account == null ? null : accounts.FirstOrDefault(a => a.Account == account);
        #endregion

        #region Run, online state and shutdown
        public async Task RunAsync()
        {
            // The stores are brought to the latest version before the stored accounts are read and added; the application
            // store's results go to its migration actions.
            migrationResultHandler.Execute(storageManager.MigrateApplicationStorage().ToList());
            foreach (Account account in appStore.Accounts.AsEnumerable().Select(e => e.ToAccount()).ToList())
            {
                var migrationResults = storageManager.MigrateAccountStorage(account).ToList();
                AddAccount(account);
                FindOrganizerAccount(account)?.ProcessMigrationResults(migrationResults);
            }

            AddTempAccountIfMissing();
            foreach (IOrganizerAccount organizerAccount in accounts.ToList())
            {
                organizerAccount.Run();
                await organizerAccount.StartLocalServicesAsync();
            }
        }

        /// <summary>
        /// The temp account, whose mail account holds the messages being composed (the composition folder), is stored
        /// at the first start, under the settings' temp account Guid: a mail account of the temp kind, with no servers.
        /// </summary>
        private void AddTempAccountIfMissing()
        {
            if (globalSettings == null || appStore.Accounts.AsEnumerable().Any(e => e.Guid == globalSettings.TempAccountGuid))
                return;

            var entity = new OfficeSuite.Organizer.Storage.Entities.AccountEntity(globalSettings.TempAccountGuid);
            appStore.Accounts.Insert(entity);
            Account account = entity.ToAccount();
            var migrationResults = storageManager.MigrateAccountStorage(account).ToList();
            IOrganizerAccount organizerAccount = organizerAccountFactory(account);
            var noServer = new MailConnectionSettings(new MailServerSettings(ServerType.None, string.Empty, 0, MailSecureSocketOptions.None),
                false, false, Enumerable.Empty<string>(), false);
            Configure(account, new AccountConfigurationContext(new IAccountConfiguration[]
            {
                new MailAccountConfiguration { MailAccountType = MailAccountType.Temp, NoCredentials = true, MailSettings = new MailConnectionSettingsPair(noServer, noServer) },
            }));
            Add(organizerAccount);
            organizerAccount.ProcessMigrationResults(migrationResults);
        }

        public async Task GoOnlineAsync()
        {
            await Task.WhenAll(accounts.Where(MayGoOnline).Select(a => a.GoOnlineAsync()).ToList());
            SetOnline(true, ApplicationOfflineReason);
        }

        /// <summary>
        /// A free user syncs only the default account; a premium user syncs every account. The local and temp accounts
        /// hold no server account and go online either way.
        /// </summary>
        private bool MayGoOnline(IOrganizerAccount organizerAccount)
            => userManager?.User?.SubscriptionType == OfficeSuite.Organizer.Common.Interfaces.SubscriptionType.Premium
               || organizerAccount.Account == DefaultAccount || organizerAccount.IsLocal || organizerAccount.IsTemp;

        public async Task GoOfflineAsync(ApplicationOfflineReason offlineReason)
        {
            OfflineReason accountReason = offlineReason == ApplicationOfflineReason.UserRequested
                ? OfflineReason.UserRequested
                : OfflineReason.NoConnectionAttempt;

            await Task.WhenAll(accounts.Select(a => a.GoOfflineAsync(accountReason)).ToList());
            SetOnline(false, offlineReason);
        }

        private void SetOnline(bool isOnline, ApplicationOfflineReason offlineReason)
        {
            if (ApplicationOfflineReason != offlineReason)
            {
                ApplicationOfflineReason = offlineReason;
                ApplicationOfflineReasonChanged?.Invoke(this, EventArgs.Empty);
            }

            if (IsOnline != isOnline)
            {
                IsOnline = isOnline;
                IsOnlineChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Task InitialAccountSynchronization() => GoOnlineAsync();

        /// <summary>
        /// Send/Receive: each mail account runs its synchronization (one that is not online returns at once).
        /// </summary>
        public Task SynchronizeAllAccounts()
            => Task.WhenAll(GetAccounts<IMailAccount>().Select(mailAccount => mailAccount.SynchronizeAsync(CancellationToken.None)).ToList());

        public async Task<bool> TryStartRemoteServices(Account account)
        {
            IOrganizerAccount organizerAccount = FindOrganizerAccount(account);
            if (organizerAccount == null || !MayGoOnline(organizerAccount))
                return false;

            try
            {
                await organizerAccount.GoOnlineAsync();
                invalidAccounts.Remove(account);
                return true;
            }
            catch (Exception ex)
            {
                logger?.LogException(ex);
                if (!invalidAccounts.Contains(account))
                    invalidAccounts.Add(account);
                return false;
            }
        }

        public async Task RepairAccount(Account account)
        {
            await TryStartRemoteServices(account);
        }

        /// <summary>
        /// Raises ShutdownStarting once; a second call does nothing.
        /// </summary>
        public async Task ShutdownAsync()
        {
            if (Interlocked.Exchange(ref hasShutdownStarted, 1) == 1)
                return;

            ShutdownStarting?.Invoke(this, EventArgs.Empty);

            foreach (IOrganizerAccount organizerAccount in accounts.ToList())
            {
                try
                {
                    await organizerAccount.ShutdownAsync();
                }
                catch (Exception ex)
                {
                    logger?.LogException(ex);
                }
            }
        }
        #endregion

        #region Account setup
        /// <summary>
        /// The account wizard's finish: the account gets its row in the application store and its stores, the
        /// configurators of its scope write the context into its settings (the kinds that its organizer account
        /// then loads), and it is added and run as the start runs each account (its local folders, such as the default
        /// calendar and address book that a new event or contact goes to, and its local services).
        /// </summary>
        public async Task<Account> CreateNewAccount(AccountConfigurationContext context)
        {
            var entity = new OfficeSuite.Organizer.Storage.Entities.AccountEntity(System.Guid.NewGuid().ToString());
            appStore.Accounts.Insert(entity);
            Account account = entity.ToAccount();
            var migrationResults = storageManager.MigrateAccountStorage(account).ToList();

            IOrganizerAccount organizerAccount = organizerAccountFactory(account);
            Configure(account, context);
            Add(organizerAccount, run: true);
            organizerAccount.ProcessMigrationResults(migrationResults);
            await organizerAccount.StartLocalServicesAsync();
            return account;
        }

        /// <summary>
        /// The new configuration is written into the account's settings and the account is added again, so that its
        /// organizer account loads the kinds that they now name; the removed one lets its stores go first, as a
        /// deleted account's does, for the new one to open them. The new one is added and run as a created account is
        /// (the local folders of its new kinds, such as a new calendar's root, and its local services), stays the default
        /// account if it was, and goes online when the application is, as the removed one was, for its kinds to sync.
        /// </summary>
        public async Task ReconfigureAccount(Account account, AccountConfigurationContext context)
        {
            Configure(account, context);
            IOrganizerAccount previous = FindOrganizerAccount(account);
            bool wasDefault = DefaultAccount == account;
            await RemoveAccountAsync(account);
            if (previous != null)
                await previous.DisconnectFromDatabaseAsync();
            IOrganizerAccount organizerAccount = organizerAccountFactory(account);
            Add(organizerAccount, run: true);
            if (wasDefault)
                DefaultAccount = account;
            await organizerAccount.StartLocalServicesAsync();
            if (IsOnline)
                await TryStartRemoteServices(account);
        }

        /// <summary>
        /// The Graph context (from the reconnect dialog's sign-in) is written into the account's settings as any
        /// reconfiguration, so that its organizer account loads the Graph kinds.
        /// </summary>
        public Task MigrateAccountToGraphAsync(Account account, AccountConfigurationContext context) => ReconfigureAccount(account, context);

        private void Configure(Account account, AccountConfigurationContext context)
        {
            using (IOrganizerAccountConfigurator configurator = accountConfiguratorFactory(account))
                configurator.Configure(context);
        }
        #endregion

        #region Jobs that need the account stacks
        // The group and invitation jobs run through the mail, calendar and
        // contacts accounts of the organizer accounts.

        public void DeclineCounterProposal(Account account, ICalendarEvent iCalEvent, string proposer, string proposerDisplayName)
        {
            ICalendarAccount calendarAccount = GetAccount<ICalendarAccount>(account);
            calendarAccount?.DeclineProposal(iCalEvent, string.Empty, proposer, proposerDisplayName, calendarAccount.EmailAddress);
        }

        // The ignored senders (the recipient suggestions that the user hid) are kept in the application's store.
        public OfficeSuite.Organizer.Storage.Interfaces.IIgnoredEmailAddresses GetIgnoredEmailAddresses() => ignoredEmailAddresses.GetIgnoredEmailAddresses();

        public void AddIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses) => ignoredEmailAddresses.AddIgnoredEmailAddresses(emailAddresses);

        public void RemoveIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses) => ignoredEmailAddresses.RemoveIgnoredEmailAddresses(emailAddresses);

        /// <summary>
        /// The groups of that name in every contacts account; none found gives an empty list.
        /// </summary>
        public IEnumerable<IAccountGroup> GetGroupsByName(string groupName)
            => GetAccounts<IContactsAccount>().SelectMany(contactsAccount => contactsAccount.Groups.GetByName(groupName)
                .Select(group => (IAccountGroup)new OfficeSuite.Contacts.Core.Data.AccountGroup(contactsAccount.Account, group.Id, group.Name))).ToList();

        /// <summary>
        /// The members' addresses as the group keeps them; an account with no contacts gives none.
        /// </summary>
        public IEnumerable<IEmailAddress> GetGroupEmailAddresses(Account account, ulong groupId)
            => GetAccount<IContactsAccount>(account)?.Groups.GetContactsByGroupId(groupId)
                .Select(member => (IEmailAddress)new EmailAddress { Address = member.ContactEmail, Name = member.ContactDisplayName }).ToList()
               ?? Enumerable.Empty<IEmailAddress>();

        /// <summary>
        /// Null when the account has no contacts or no such group.
        /// </summary>
        public IAccountGroup GetGroupById(Account account, ulong groupId)
        {
            IContactsAccount contactsAccount = GetAccount<IContactsAccount>(account);
            var group = contactsAccount?.Groups.GetGroupById(groupId);
            return group == null ? null : new OfficeSuite.Contacts.Core.Data.AccountGroup(account, group.Id, group.Name);
        }

        /// <summary>
        /// The answers to an invitation are the account's own participation in the event (or its occurrence), which
        /// its calendar stores and, when asked, mails to the organizer.
        /// </summary>
        public void AcceptInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail)
            => GetAccount<ICalendarAccount>(account)?.Events.UpdateAttendeeStatusByEventId(eventId, recurrenceId, ParticipationStatus.Accepted, sendEmail);

        public void DeclineInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail)
            => GetAccount<ICalendarAccount>(account)?.Events.UpdateAttendeeStatusByEventId(eventId, recurrenceId, ParticipationStatus.Declined, sendEmail);

        public void TentativeAcceptInvitationByEventId(Account account, ulong eventId, long recurrenceId, bool sendEmail)
            => GetAccount<ICalendarAccount>(account)?.Events.UpdateAttendeeStatusByEventId(eventId, recurrenceId, ParticipationStatus.Tentative, sendEmail);

        /// <summary>
        /// The meeting as the account's calendar holds it (null or empty when it holds none).
        /// </summary>
        public IEnumerable<ICalendarEvent> GetMeetingInformation(Account account, string invitationUid, string accountEmailAddress)
            => GetAccount<ICalendarAccount>(account)?.Events.GetMeeting(invitationUid) ?? Enumerable.Empty<ICalendarEvent>();

        public ICalendarEvent GetMeetingInformation(Account account, string invitationUid, long recurrenceId, string accountEmailAddress)
            => GetAccount<ICalendarAccount>(account)?.Events.GetMeeting(invitationUid, recurrenceId);

        public ICalendarEvent GetMeetingInformation(Account account, ulong eventId, long recurrenceId)
            => GetAccount<ICalendarAccount>(account)?.Events.GetMeeting(eventId, recurrenceId);

        /// <summary>
        /// An accepted counter-proposal moves the meeting (or its occurrence) to the proposed times.
        /// </summary>
        public void AcceptCounter(Account account, string invitationUid, long recurrenceId, DateTime newStartDate, DateTime newEndDate, IEnumerable<IAttendee> attendees, string accountEmailAddress)
            => GetAccount<ICalendarAccount>(account)?.Events.UpdateEventTime(invitationUid, recurrenceId, newStartDate, newEndDate, attendees);

        /// <summary>
        /// The recipients (To, Cc, Bcc) of the account's stored messages that no contact of the account holds become
        /// contacts in its default address book; an account with no contacts store, or no address book yet (its root
        /// folder is made at its run or first sync), adds nothing.
        /// </summary>
        public void SaveMailAddressesToAddressBook(Account account, IEnumerable<ulong> messageIds)
        {
            IMailAccount mailAccount = GetAccount<IMailAccount>(account);
            IContactsAccount contactsAccount = GetAccount<IContactsAccount>(account);
            var folder = contactsAccount?.Folders.GetRootFolder() == null ? null : contactsAccount.Folders.GetDefaultFolder();
            if (mailAccount == null || folder == null)
                return;

            var types = new[] { MailMessageSummaryAddressTypes.To, MailMessageSummaryAddressTypes.Cc, MailMessageSummaryAddressTypes.Bcc };
            foreach (var recipient in messageIds.SelectMany(id => types.SelectMany(type => mailAccount.MailMessages.GetAddresses(id, type))).ToList())
            {
                if (string.IsNullOrEmpty(recipient.Address) || contactsAccount.EmailContacts.Search(recipient.Address).Any())
                    continue;

                // The name is split into its parts, from which the store makes the contact's display name, as a group's
                // member is made a contact.
                var name = new OfficeSuite.Contacts.Wpf.Core.NameParser().Parse(string.IsNullOrEmpty(recipient.Name) ? recipient.Address : recipient.Name);
                var contact = new OfficeSuite.Contacts.Storage.Entities.Contact
                {
                    FolderId = folder.Id, Prefix = name.Salutation ?? string.Empty, FirstName = name.FirstName ?? string.Empty,
                    MiddleName = name.MiddleInitials ?? string.Empty, LastName = name.LastName ?? string.Empty, Suffix = name.Suffix ?? string.Empty,
                };
                contact.Emails.Add(new OfficeSuite.Contacts.Storage.Entities.ContactEmail { Email = recipient.Address });
                contactsAccount.Contacts.CreateContact(contact);
            }
        }

        public void RaiseMessageFlagChanged(Account account, ulong messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags)
            => MessageFlagsChanged?.Invoke(this, new AccountMessageFlagsChangedEventArgs(account, unchecked((int)messageId), flags, modifiedFlagsBits, clientFlags));
        #endregion
    }
}

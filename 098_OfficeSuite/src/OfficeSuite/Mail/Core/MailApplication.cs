/*
 * Coordinates the mail side of the application by keeping an ordered map that pairs stored Account
 * records with loaded IMailAccount objects, with the default account kept at the front. Run
 * prepares directories and storage, loads the stored accounts, wires their events and connects
 * their databases. AddAccount, RemoveAccount and the DefaultAccount setter keep the map, the event
 * subscriptions and the saved default in step. Events from each mail account are raised again as
 * application events, mostly carrying the owning Account. The subscription type decides which
 * accounts go online and synchronize: every account under Premium, only the default under Free.
 * ShutdownAsync removes every account and closes the connection pools, waiting only a bounded
 * time.
 */
namespace OfficeSuite.Mail.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Common.EventArguments;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Mail.Core.Enums;
    using OfficeSuite.Mail.Core.EventArguments;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Core.Messages;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.Mail.Storage;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Storage.Data;
    using OfficeSuite.Organizer.Storage.Entities;
    using OfficeSuite.Organizer.Storage.Interfaces;
    using OfficeSuite.Storage.Data;
    using OfficeSuite.Storage.Interfaces;

    /// <summary>
    /// State changes and account removal call uiDispatcher.VerifyAccess, so those paths must start
    /// on the dispatcher's thread.
    /// </summary>
    public sealed class MailApplication : IApplication, IApplicationState
    {
        /// <summary>
        /// File name, relative to settings.DataDirectory, of the temporary database that
        /// DeleteTempDatabaseFile removes at startup and at shutdown.
        /// </summary>
        private const string DbName = "mail_temp.dat";
        /// <summary>
        /// Milliseconds that ShutdownAsync waits for account removal and pool closing before it
        /// logs an error and continues.
        /// </summary>
        private const int shutdownWaitTime = 6000;
        private readonly IStorageManager storageManager;
        private readonly ILogger logger;
        private readonly IGlobalSettings settings;
        private readonly INotificationActivator notificationActivator;
        private readonly IDateChangedNotifier dateChangedNotifier;
        private readonly IDbContextFactory<AppStoreDbContext> appStoreDbContextFactory;

        private readonly Func<Account, IMailAccount> mailAccountLoader;
        private readonly Func<Account, IAccountCredentials> accountCredentialsFactory;
        private readonly Func<Account, CreateMailAccountContext, bool> mailAccountDataCreator;
        private readonly IAppStoreConnectionPool appStoreConnectionPool;
        private readonly IUserManager userManager;
        private readonly IDispatcher uiDispatcher;
        private LegacyAccountMigrator legacyMigrator;
        private readonly IApplicationSettingsService applicationSettingsService;
        private readonly IApplicationSettings applicationSettings;
        private readonly ITempStoreConnectionPool tempStoreConnectionPool;
        private readonly IAccountRegistrationService accountRegistrationService;
        /// <summary>
        /// Backing field for DefaultAccount; LoadDefaultAccount writes it directly, which skips the
        /// setter's settings write and its event.
        /// </summary>
        private Account defaultAccount;
        /// <summary>
        /// Becomes true once ShutdownStarting is raised, through the handler wired in the
        /// constructor.
        /// </summary>
        private AtomicBoolean hasShutdownStarted = new AtomicBoolean(false);
        /// <summary>
        /// Backing field for State; it holds the enum's default value until GoOnlineAsync or
        /// GoOfflineAsync sets it.
        /// </summary>
        private ApplicationState state;

        public MailApplication(
            ILogger logger,
            IDispatcher uiDispatcher,
            IStorageManager storageManager,
            IGlobalSettings settings,
            IDateChangedNotifier dateChangedNotifier,
            INotificationActivator notificationActivator,
            IDbContextFactory<AppStoreDbContext> appStoreDbContextFactory,
            Func<Account, IMailAccount> mailAccountLoader,
            Func<Account, CreateMailAccountContext, bool> mailAccountDataCreator,
            ITempDataService tempDataService,
            IMailCompositionService mailCompositionService,
            Func<Account, IAccountCredentials> accountCredentialsFactory,
            LegacyAccountMigrator legacyMigrator,
            IAppStoreConnectionPool appStoreConnectionPool,
            IUserManager userManager,
            IApplicationSettingsService applicationSettingsService,
            IApplicationSettings applicationSettings,
            ITempStoreConnectionPool tempStoreConnectionPool,
            IAccountRegistrationService accountRegistrationService)
        {
            this.storageManager = storageManager;
            this.logger = logger;
            this.settings = settings;
            this.notificationActivator = notificationActivator;
            this.dateChangedNotifier = dateChangedNotifier;
            this.appStoreDbContextFactory = appStoreDbContextFactory;
            this.mailAccountLoader = mailAccountLoader;
            this.mailAccountDataCreator = mailAccountDataCreator;
            this.appStoreConnectionPool = appStoreConnectionPool; 
            this.userManager = userManager;
            this.uiDispatcher = uiDispatcher;
            this.legacyMigrator = legacyMigrator;
            this.applicationSettingsService = applicationSettingsService;
            this.applicationSettings = applicationSettings;
            this.tempStoreConnectionPool = tempStoreConnectionPool;
            this.accountRegistrationService = accountRegistrationService;
            this.Temp = tempDataService;
            this.MailComposition = mailCompositionService;
            this.accountCredentialsFactory = accountCredentialsFactory;
            this.userManager.SubscriptionTypeChanged += this.UserManager_SubscriptionTypeChanged;

            // The application listens to its own DefaultAccountChanged. The ShutdownStarting
            // lambda makes HasShutdownStarted true as soon as ShutdownAsync raises that event.
            this.DefaultAccountChanged += this.MailApplication_DefaultAccountChanged;
            this.ShutdownStarting += (s, e) => this.HasShutdownStarted = true;
        }

        /// <summary>
        /// Runs when the DefaultAccount setter changes the default. Under a Free subscription only
        /// the default account is taken online, so the new default is brought online whenever the
        /// application is Online. Exceptions are logged because an async void handler has no caller
        /// to observe them.
        /// </summary>
        private async void MailApplication_DefaultAccountChanged(object sender, AccountEventArgs e)
        {
            try
            {
                if (this.State == ApplicationState.Online && this.userManager.User.SubscriptionType == SubscriptionType.Free)
                {
                    await this.GetMailAccount(e.Account)?.GoOnlineAsync();
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        /// <summary>
        /// Starts the action for every mapped account in map order, each running until its first
        /// await, and then waits for all of them. An empty map completes at once. If any action
        /// fails, the awaited WhenAll rethrows only after every task has finished.
        /// </summary>
        private async Task ForeachMailAccountExecuteInParallelAsync(Func<IMailAccount, Task> action)
        {
            var list = new List<Task>();

            foreach (var mailAccount in this.MailAccounts)
            {
                list.Add(action(mailAccount));
            }

            await Task.WhenAll(list).ConfigureAwait(false);
        }

        /// <summary>
        /// An upgrade to Premium brings every account online, and any other type takes every
        /// non-default account offline with NotPremiumUser. The default is read once before the
        /// loop, so every lambda compares against the same account.
        /// </summary>
        private async void UserManager_SubscriptionTypeChanged(object sender, SubscriptionTypeChangedEventArgs e)
        {
            try
            {
                var defaultAccount = this.DefaultAccount;

                if (e.SubscriptionType == SubscriptionType.Premium)
                {
                    await this.ForeachMailAccountExecuteInParallelAsync(
                    async mailAccount => { await mailAccount.GoOnlineAsync().ConfigureAwait(false); }).ConfigureAwait(false);
                }
                else
                {
                    await this.ForeachMailAccountExecuteInParallelAsync(
                    async mailAccount =>
                    {
                        if (defaultAccount != mailAccount.Account)
                        {
                            await mailAccount.GoOfflineAsync(OfflineReason.NotPremiumUser).ConfigureAwait(false);
                        }
                    }).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }
        
        public event EventHandler<AccountAuthenticationErrorEventArgs> MailAccountAuthenticationError;
        public event EventHandler<CertificateValidationErrorEventArgs> MailAccountCertificateValidationError;
        public event EventHandler<AccountEventArgs> AccountAdded;
        public event EventHandler<AccountEventArgs> AccountRemoving;
        public event EventHandler<AccountEventArgs> AccountRemoved;
        public event EventHandler<AccountEventArgs> DefaultAccountChanged;
        public event EventHandler<StorageManagerEventArgs> StorageManagerError;
        public event EventHandler<AccountUnseenMessagesCreatedEventArgs> UnseenMessagesCreated;
        public event EventHandler<AccountEventArgs> IsSynchronizingChanged;
        public event EventHandler<AccountFolderSynchronizationCompletedEventArgs> FolderSynchronizationCompleted;
        public event EventHandler ShutdownStarting;

        public bool HasShutdownStarted
        {
            get => this.hasShutdownStarted.Value;
            private set => this.hasShutdownStarted.SetValue(value);
        }

        public ITempDataService Temp { get; }
        public IMailCompositionService MailComposition { get; }

        public event EventHandler<ApplicationStateChangedEventArgs> StateChanged;
        public event EventHandler<ActivityInfo> ActivityEvent;

        private void MailAccount_ActivityEvent(object sender, ActivityInfo e)
        {
            this.ActivityEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Raises the event again with this application as sender and the failing account taken
        /// from the sender. A handler exception is logged so it does not travel back into the mail
        /// account that raised the event.
        /// </summary>
        private void MailAccount_AuthenticationError(object sender, AuthenticationErrorEventArgs e)
        {
            try
            {
                this.MailAccountAuthenticationError?.Invoke(
                    this,
                    new AccountAuthenticationErrorEventArgs
                    {
                        Account = (sender as IMailAccount)?.Account,
                        ConnectionType = e.ConnectionType,
                        Message = e.Message
                    });
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        /// <summary>
        /// Loads the IMailAccount for a stored Account through the injected loader. If one comes
        /// back, it wires the events, makes sure the local folders exist, records the pair and
        /// raises AccountAdded. When the loader returns null the account stays out of the map,
        /// which is what makes it appear in InvalidAccounts.
        /// </summary>
        private void AddAccountInternal(Account account, bool isDefault = false)
        {
            var mailAccount = this.mailAccountLoader(account);
            if (mailAccount != null)
            {
                // Each handler is removed before it is added, so it is not attached twice if the
                // loader returns an instance that is already wired. Removing a handler that is not
                // attached does nothing.
                mailAccount.AuthenticationError -= this.MailAccount_AuthenticationError;
                mailAccount.AuthenticationError += this.MailAccount_AuthenticationError;
                mailAccount.CertificateValidationError -= this.MailAccount_CertificateValidationError;
                mailAccount.CertificateValidationError += this.MailAccount_CertificateValidationError;
                mailAccount.StateChanged -= this.MailAccount_StateChanged;
                mailAccount.StateChanged += this.MailAccount_StateChanged;
                mailAccount.ActivityEvent -= this.MailAccount_ActivityEvent;
                mailAccount.ActivityEvent += this.MailAccount_ActivityEvent;

                mailAccount.UnseenMessagesCreated -= this.MailAccount_UnseenMessagesCreated;
                mailAccount.UnseenMessagesCreated += this.MailAccount_UnseenMessagesCreated;

                mailAccount.MailOperationStateChanged -= this.MailAccount_MailOperationStateChanged;
                mailAccount.MailOperationStateChanged += this.MailAccount_MailOperationStateChanged;

                mailAccount.IsSynchronizingChanged -= this.MailAccount_IsSynchronizingChanged;
                mailAccount.IsSynchronizingChanged += this.MailAccount_IsSynchronizingChanged;

                mailAccount.MailOperationSuccessfullyExecuted -= this.MailAccount_MailOperationSuccessfullyExecuted;
                mailAccount.MailOperationSuccessfullyExecuted += this.MailAccount_MailOperationSuccessfullyExecuted;

                mailAccount.FolderSynchronizationCompleted -= this.MailAccount_FolderSynchronizationCompleted;
                mailAccount.FolderSynchronizationCompleted += this.MailAccount_FolderSynchronizationCompleted;

                mailAccount.EnsureLocalFolders();

                var accountMapping = new AccountMapping
                {
                    Account = account,
                    MailAccount = mailAccount
                };

                // The default goes to index 0, so Accounts.First() and EnsureDefaultAccount find
                // it first; other accounts keep their load order.
                if (isDefault)
                {
                    this.accountsMap.Insert(0, accountMapping);
                }
                else
                {
                    this.accountsMap.Add(accountMapping);
                }

                // Raised after the pair is in the map, so handlers can already look the account up
                // through GetMailAccount.
                AccountAdded?.Invoke(this, new AccountEventArgs { Account = account });
            }
        }

        /// <summary>
        /// Forwards with this application as sender and the Account of the raising mail account.
        /// The sender is cast with as and then dereferenced, so it must be an IMailAccount.
        /// </summary>
        private void MailAccount_FolderSynchronizationCompleted(object sender, Messages.FolderSynchronizationCompletedEventArgs e)
        {
            this.FolderSynchronizationCompleted?.Invoke(this,
                new AccountFolderSynchronizationCompletedEventArgs
                {
                    Account = (sender as IMailAccount).Account,
                    FolderId = e.FolderId,
                    MailFolderAttributes = e.MailFolderAttributes,
                    UnseenMessageIds = e.UnseenMessageIds,
                    PreviousSyncDate = e.PreviousSyncDate,
                    SyncDate = e.SyncDate
                });
        }

        private void MailAccount_IsSynchronizingChanged(object sender, EventArgs e)
        {
            this.IsSynchronizingChanged?.Invoke(this, new AccountEventArgs
            {
                Account = (sender as IMailAccount).Account
            });
        }

        public event EventHandler<MailOperationSuccessfullyExecutedEventArgs> MailOperationSuccessfullyExecuted;

        /// <summary>
        /// Stores the execution time in the application settings before forwarding the original
        /// event arguments.
        /// </summary>
        private void MailAccount_MailOperationSuccessfullyExecuted(object sender, MailOperationSuccessfullyExecutedEventArgs e)
        {
            this.Settings.LastSuccessfullMailOperationDateUtc = e.TimeOfExecution;
            MailOperationSuccessfullyExecuted?.Invoke(this, e);
        }

        /// <summary>
        /// Only the Authenticated state triggers work, and other states are ignored. The account
        /// that just authenticated is synchronized, except under a Free subscription, where only
        /// the default account is.
        /// </summary>
        private async void MailAccount_MailOperationStateChanged(object sender, MailOperationStateChangedEventArgs e)
        {
            try
            {
                var mailAccount = sender as IMailAccount;
                if (e.State == MailOperationState.Authenticated)
                {
                    if (this.userManager.User.SubscriptionType == SubscriptionType.Free)
                    {
                        if (this.DefaultAccount == mailAccount.Account)
                        {
                            await mailAccount.SynchronizeAsync().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await mailAccount.SynchronizeAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }
        
        /// <summary>
        /// Maps and wires the account, then makes it the default only if no default is set yet, for
        /// example when it is the first account.
        /// </summary>
        public void AddAccount(Account account)
        {
            this.AddAccountInternal(account);
            this.EnsureDefaultAccount();
        }

        private void MailAccount_UnseenMessagesCreated(object sender, UnseenMessagesCreatedEventArgs e)
        {
            this.UnseenMessagesCreated?.Invoke(
                this,
                new AccountUnseenMessagesCreatedEventArgs
                {
                    Account = (sender as IMailAccount).Account,
                    InIdle = e.InIdle,
                    MessageIds = e.MessageIds,
                    DestinationFolderAttributes = e.DestinationFolderAttributes,
                    SyncDate = e.SyncDate
                });
        }

        /// <summary>
        /// Synchronous removal. With runAsync false, no await in RemoveAccountInternal is reached,
        /// so its task has already finished when GetResult is called and any exception surfaces
        /// directly.
        /// </summary>
        public void RemoveAccount(Account account)
        {
            // Clearing the default first resets the stored GUID. It also lets
            // EnsureDefaultAccount, inside the removal, choose the first remaining account as the
            // new default.
            if (this.DefaultAccount == account)
            {
                this.DefaultAccount = null;
            }

            this.RemoveAccountInternal(account, false).GetAwaiter().GetResult();
        }

        public Task RemoveAccountAsync(Account account)
        {
            return this.RemoveAccountInternal(account, true);
        }

        /// <summary>
        /// Tears down one mapped account in a fixed order: announce, unwire events, drop it from
        /// the map, announce again, re-pick the default, stop the indexer, take it offline,
        /// disconnect its database, dispose it and unregister it. Accounts that are not in the map
        /// are ignored. runAsync chooses between awaited and blocking calls for the offline and
        /// disconnect steps.
        /// </summary>
        public async Task RemoveAccountInternal(Account account, bool runAsync)
        {
            var accountMap = this.accountsMap.FirstOrDefault(a => a.Account == account);

            if (accountMap != null)
            {
                var mailAccount = this.GetMailAccount(account);
                this.logger.Log(LogType.Debug, $"MailApplication {mailAccount?.MailAddress} MailAccount deactivation started");

                // Raised while the account is still mapped, so handlers can still reach its
                // IMailAccount.
                AccountRemoving?.Invoke(this, new AccountEventArgs { Account = account });
                mailAccount.AuthenticationError -= this.MailAccount_AuthenticationError;
                mailAccount.CertificateValidationError -= this.MailAccount_CertificateValidationError;
                mailAccount.StateChanged -= this.MailAccount_StateChanged;
                mailAccount.ActivityEvent -= this.MailAccount_ActivityEvent;
                mailAccount.UnseenMessagesCreated -= this.MailAccount_UnseenMessagesCreated;
                mailAccount.MailOperationStateChanged -= this.MailAccount_MailOperationStateChanged;
                mailAccount.IsSynchronizingChanged -= this.MailAccount_IsSynchronizingChanged;
                mailAccount.MailOperationSuccessfullyExecuted -= this.MailAccount_MailOperationSuccessfullyExecuted;
                mailAccount.FolderSynchronizationCompleted -= this.MailAccount_FolderSynchronizationCompleted;

                this.accountsMap.Remove(accountMap);

                // Remembering the account keeps it out of InvalidAccounts, which lists stored
                // accounts that are neither mapped nor removed.
                if (!this.removedAccounts.Contains(account))
                {
                    this.removedAccounts.Add(account);
                }

                AccountRemoved?.Invoke(this, new AccountEventArgs { Account = account });
                // Picks a new default only when DefaultAccount is null, as it is after
                // RemoveAccount has cleared it.
                this.EnsureDefaultAccount();
                mailAccount.DeactivateIndexer();

                if (runAsync)
                {
                    await mailAccount.GoOfflineAsync(OfflineReason.None);
                }
                else
                {
                    mailAccount.GoOffline(OfflineReason.None);
                }

                // The await above resumes on the captured context, so the async path is back on
                // the caller's thread here. The synchronous path stays on the caller's thread.
                this.uiDispatcher.VerifyAccess();

                if (runAsync)
                {
                    // Disconnecting runs on the thread pool. Because of ConfigureAwait(false),
                    // Dispose and the unregistration below may run off the caller's thread.
                    await Task.Run(() => mailAccount.DisconnectFromDatabase()).ConfigureAwait(false);
                }
                else
                {
                    mailAccount.DisconnectFromDatabase();
                }

                mailAccount.Dispose();
                this.accountRegistrationService.UnregisterAccount(account);

                this.logger.Log(LogType.Debug, $"MailApplication {mailAccount?.MailAddress} MailAccount deactivation completed");
            }
        }

        /// <summary>
        /// Picks the account whose Guid matches the stored setting. Otherwise it falls back to the
        /// first mapped account, or to null when nothing is mapped. It writes the field directly,
        /// so no DefaultAccountChanged is raised and the setting is not rewritten.
        /// </summary>
        private void LoadDefaultAccount()
        {
            var defaultAccountGuid =
                this.applicationSettingsService.GetValue(
                    MailAccountSettingsDefinitions.DefaultAccountGuid);

            foreach (var account in this.Accounts)
            {
                if (account.Guid == defaultAccountGuid)
                {
                    this.defaultAccount = account;
                    break;
                }
            }

            if (this.defaultAccount == null)
            {
                this.defaultAccount = this.Accounts.FirstOrDefault();
            }
        }
        
        /// <summary>
        /// Setting null clears the field and resets the stored GUID to its definition default,
        /// without raising DefaultAccountChanged. Setting an account that is not in the map throws
        /// InvalidOperationException.
        /// </summary>
        public Account DefaultAccount
        {
            get => this.defaultAccount;
            set
            {
                if (value == null)
                {
                    this.defaultAccount = null;

                    this.applicationSettingsService.SetValue(
                        MailAccountSettingsDefinitions.DefaultAccountGuid,
                        MailAccountSettingsDefinitions.DefaultAccountGuid.DefaultValue);
                }
                else
                {
                    var defaultAccountChanged = false;

                    var defaultAccountGuid =
                        this.applicationSettingsService.GetValue(
                            MailAccountSettingsDefinitions.DefaultAccountGuid);

                    foreach (var accountMapping in this.accountsMap)
                    {
                        if (accountMapping.Account == value)
                        {
                            defaultAccountChanged = true;
                            // When the stored GUID already equals value.Guid, the setter leaves
                            // the field, the order and the event untouched.
                            if (defaultAccountGuid != value.Guid)
                            {
                                // Example: with map [A, B, C], A stored as default, and C being
                                // set, A moves to the end to give [B, C, A], and then C moves to
                                // the front to give [C, B, A].
                                var previousDefaultAccountMapping = this.accountsMap.FirstOrDefault(a => a.Account.Guid == defaultAccountGuid);

                                if (previousDefaultAccountMapping != null)
                                {
                                    this.accountsMap.Remove(previousDefaultAccountMapping);
                                    this.accountsMap.Add(previousDefaultAccountMapping);
                                }

                                this.applicationSettingsService.SetValue(
                                    MailAccountSettingsDefinitions.DefaultAccountGuid, value.Guid);

                                this.accountsMap.Remove(accountMapping);
                                this.accountsMap.Insert(0, accountMapping);

                                this.defaultAccount = value;
                                // Raised after the map and the setting are updated. The
                                // constructor's own handler may then bring the new default online.
                                this.DefaultAccountChanged?.Invoke(this, new AccountEventArgs { Account = value });
                            }
                            // The map was just changed inside this foreach, so leaving the loop
                            // here keeps the list enumerator from throwing on its next step.
                            break;
                        }
                    }

                    if (!defaultAccountChanged)
                    {
                        throw new InvalidOperationException(
                            "You are trying to set default account that is not part of the Application");
                    }
                }
            }
        }

        /// <summary>
        /// Goes through the setter, so the stored GUID is updated and DefaultAccountChanged is
        /// raised. It does nothing when a default exists or the map is empty.
        /// </summary>
        private void EnsureDefaultAccount()
        {
            if (this.DefaultAccount == null && this.Accounts.Count() > 0)
            {
                this.DefaultAccount = this.Accounts.First();
            }
        }

        /// <summary>
        /// Passes the mail account as sender together with its original arguments, unlike the
        /// authentication handler. A handler exception is logged.
        /// </summary>
        private void MailAccount_CertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
        {
            try
            {
                this.MailAccountCertificateValidationError?.Invoke(sender, e);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }
        
        /// <summary>
        /// Startup order: create the directories, start clearing the attachments cache in the
        /// background, and delete the temp database. Next the legacy migrator checks and migrates,
        /// storage is initialized and date-change notifications start. Finally every stored account
        /// is mapped with the saved default first, the default is chosen, and each mapped account's
        /// database and indexer are connected. No account is taken online here.
        /// </summary>
        public void Run()
        {
            this.logger.Log(LogType.Debug, "MailApplication RunAsync()");

            this.EnsureAllDirectories();
            this.BeginCleanupAttachmentsCacheDirectory();
            this.DeleteTempDatabaseFile();
  
            this.legacyMigrator.CheckIfDatabaseExists();
            this.logger.Log(LogType.Debug, "MailApplication storage initialization started...");

            this.storageManager.InitializeAll();
            // Migration receives this application and runs after InitializeAll, once storage has
            // been initialized.
            this.legacyMigrator.MigrateLegacyAccount(this);

            this.dateChangedNotifier.Activate();

            var defaultAccountGuid = this.applicationSettingsService.GetValue(MailAccountSettingsDefinitions.DefaultAccountGuid);
            foreach (var account in this.GetAccounts())
            {
                // Example: for stored accounts A, B and C, with B's Guid saved as default, the map
                // becomes [B, A, C].
                this.AddAccountInternal(account, account.Guid == defaultAccountGuid);
            }
            this.LoadDefaultAccount();

            // Only accounts the loader produced are visited, because Accounts is read from the
            // map.
            foreach (var account in this.Accounts)
            {
                var mailAccount = this.GetMailAccount(account);
                mailAccount.ConnectToDatabase();
                mailAccount.ActivateIndexer();
            }

            this.logger.Log(LogType.Debug, "MailApplication RunAsync completed");
        }

        /// <summary>
        /// Under Premium, any mapped account is connected, indexed and taken online. Under Free,
        /// only the default account is. Otherwise nothing happens.
        /// </summary>
        public async Task ActivateAccountAsync(Account account)
        {
            var mailAccount = this.GetMailAccount(account);

            if (this.userManager.User.SubscriptionType == SubscriptionType.Premium ||
                (this.userManager.User.SubscriptionType == SubscriptionType.Free && DefaultAccount == account))
            {
                mailAccount.ConnectToDatabase();
                mailAccount.ActivateIndexer();
                await mailAccount.GoOnlineAsync().ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Reads every Account record from the app store; the context is disposed when the method
        /// returns.
        /// </summary>
        private IEnumerable<Account> GetAccounts()
        {
            using (var dbContext = this.appStoreDbContextFactory.Create())
            {
                var accounts = dbContext.Accounts.Get(Query.All<Account>());
                return accounts;
            }
        }

        /// <summary>
        /// These four storage handlers all forward the storage manager's arguments as
        /// StorageManagerError, with this application as sender.
        /// </summary>
        private void StorageManagerOnDatabaseKeyMissingEvent(
            object sender,
            StorageManagerEventArgs eventArgs)
        {
            this.StorageManagerError?.Invoke(this, eventArgs);
        }

        private void StorageManagerOnDatabaseKeyCreatetionFailedEvent(
            object sender,
            StorageManagerEventArgs eventArgs)
        {
            this.StorageManagerError?.Invoke(this, eventArgs);
        }

        private void StorageManagerOnDatabaseCannotBeMovedEvent(
            object sender,
            StorageManagerEventArgs eventArgs)
        {
            this.StorageManagerError?.Invoke(this, eventArgs);
        }

        private void StorageManager_DatabaseCannotBeCreatedEvent(
            object sender,
            StorageManagerEventArgs eventArgs)
        {
            this.StorageManagerError?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Synchronizes every mapped account in parallel, whatever the subscription type, unlike
        /// the Authenticated handler.
        /// </summary>
        public async Task SynchronizeAllMailAccounts()
        {
            await this.ForeachMailAccountExecuteInParallelAsync(
                async mailAccount =>
                {
                    await mailAccount.SynchronizeAsync().ConfigureAwait(false);
                })
                .ConfigureAwait(false);
        }

        public IApplicationSettings Settings => this.applicationSettings;

        /// <summary>
        /// Directory.CreateDirectory leaves an existing directory in place, so repeated starts only
        /// create what is missing.
        /// </summary>
        private void EnsureAllDirectories()
        {
            System.IO.Directory.CreateDirectory(this.settings.RootDirectory);
            System.IO.Directory.CreateDirectory(this.settings.DataDirectory);
            System.IO.Directory.CreateDirectory(this.settings.RootLogsDirectory);
            System.IO.Directory.CreateDirectory(this.settings.ImapLogsDirectory);
            System.IO.Directory.CreateDirectory(this.settings.Pop3LogsDirectory);
            System.IO.Directory.CreateDirectory(this.settings.SmtpLogsDirectory);
            System.IO.Directory.CreateDirectory(this.settings.BrowserProcessLogsDirectory);
            System.IO.Directory.CreateDirectory(this.settings.RootCacheDirectory);
            System.IO.Directory.CreateDirectory(this.settings.BrowserCacheDirectory);
            System.IO.Directory.CreateDirectory(this.settings.AttachmentsCacheDirectory);
            System.IO.Directory.CreateDirectory(this.settings.UserTempDir);
        }

        /// <summary>
        /// Run does not wait for this task. The first file that cannot be deleted ends the loop,
        /// and the exception is only logged.
        /// </summary>
        private void BeginCleanupAttachmentsCacheDirectory()
        {
            Task.Run(() =>
            {
                try
                {
                    var dir = this.settings.AttachmentsCacheDirectory;
                    var files = Directory.GetFiles(dir);
                    foreach (var file in files)
                    {
                        File.Delete(file);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogException(ex);
                }
            });
        }

        /// <summary>
        /// Creates and stores a new Account record with a fresh GUID string. It is not put into the
        /// map until AddAccount is called with it.
        /// </summary>
        public Account CreateAccount()
        {
            Account appAccount = new Account
            {
                Guid = System.Guid.NewGuid().ToString()
            };

            using (var dbContext = this.appStoreDbContextFactory.Create())
            {
                dbContext.Accounts.Insert(appAccount);
            }

            return appAccount;
        }

        /// <summary>
        /// Deletes only the stored record; the mapping, storage and credentials are removed by
        /// RemoveAccount and DeleteMailAccountData.
        /// </summary>
        public void DeleteAccount(Account account)
        {
            using (var dbContext = this.appStoreDbContextFactory.Create())
            {
                dbContext.Accounts.Delete(account);
            }
        }

        /// <summary>
        /// The account directory is created before storage initialization, and storage exists
        /// before the creator delegate writes the account's data.
        /// </summary>
        public void CreateMailAccountData(Account appAccount, CreateMailAccountContext createContext)
        {
            this.EnsureAccountDirectory(appAccount);
            this.storageManager.InitializeAccountStorage(appAccount);
            this.mailAccountDataCreator(appAccount, createContext);
        }

        /// <summary>
        /// Removes the account's storage, then both its incoming and outgoing credentials, through
        /// a credentials object built for that account.
        /// </summary>
        public void DeleteMailAccountData(Account appAccount)
        {
            this.storageManager.DeleteAccountStorage(appAccount);
            var accountCredentials = this.accountCredentialsFactory(appAccount);
            accountCredentials.DeleteIncomingCredentials();
            accountCredentials.DeleteOutgoingCredentials();
        }

        /// <summary>
        /// Creates DataDirectory/&lt;Guid&gt; for the account; an existing directory is left as it
        /// is.
        /// </summary>
        private void EnsureAccountDirectory(Account accountId)
        {
            string accountDirectory = Path.Combine(this.settings.DataDirectory, accountId.Guid.ToString());
            System.IO.Directory.CreateDirectory(accountDirectory);
        }
        
        /// <summary>
        /// Raises ShutdownStarting and stops date-change notifications. It then removes every
        /// account and closes both connection pools concurrently, waiting at most shutdownWaitTime
        /// ms before it deletes the temp database. Work still running after the timeout is left to
        /// finish on its own.
        /// </summary>
        public async Task ShutdownAsync()
        {
            this.logger.Log(LogType.Debug, "MailApplication shutdown started...");
            this.ShutdownStarting?.Invoke(this, EventArgs.Empty);

            this.dateChangedNotifier.Deactivate();

            var removeTasks = new List<Task>();
            // ToArray takes a snapshot, because each RemoveAccountAsync call removes from the map
            // before its first await, which would break enumeration of the live Accounts sequence.
            foreach (var account in this.Accounts.ToArray())
            {
                removeTasks.Add(this.RemoveAccountAsync(account));
            }

            removeTasks.Add(this.CloseDatabaseConnectionsAsync());
            var timeoutTask = Task.Delay(TimeSpan.FromMilliseconds(shutdownWaitTime));
            try
            {
                // WhenAny returns whichever task finishes first. With 6000 ms, if removal and pool
                // closing take 7 s, the delay wins, the error is logged and shutdown continues.
                if (await Task.WhenAny(Task.WhenAll(removeTasks), timeoutTask).ConfigureAwait(false) == timeoutTask)
                {
                    this.logger.Log(LogType.Error,
                        $"Unloading accounts took more than {shutdownWaitTime} ms. Shutdown continued without awaiting them");
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }

            try
            {
                this.DeleteTempDatabaseFile();
            }
            catch (Exception ex)
            {
                this.logger.Log(LogType.Debug, "Failed to delete temp database file");
                this.logger.LogException(ex);
            }

            this.logger.Log(LogType.Debug, "MailApplication shutdown finished");
        }
        
        /// <summary>
        /// Pairs a stored Account with its loaded IMailAccount. Lookups match the Account with ==.
        /// </summary>
        private class AccountMapping
        {
            public Account Account { get; set; }
            public IMailAccount MailAccount { get; set; }
        }

        /// <summary>
        /// Accounts removed during this session. Entries are only added, never removed, and each
        /// one hides its account from InvalidAccounts.
        /// </summary>
        private List<Account> removedAccounts = new List<Account>();
        /// <summary>
        /// Ordered map of loaded accounts; AddAccountInternal and the DefaultAccount setter keep
        /// the default at index 0.
        /// </summary>
        private List<AccountMapping> accountsMap = new List<AccountMapping>();

        /// <summary>
        /// Lazy projection over the live map. Callers that remove accounts while iterating need a
        /// copy, as ShutdownAsync makes.
        /// </summary>
        public IEnumerable<Account> Accounts => this.accountsMap.Select(b => b.Account);

        /// <summary>
        /// Queries the store on each enumeration and yields records that are neither mapped nor
        /// removed, such as accounts for which the loader returned null.
        /// </summary>
        public IEnumerable<Account> InvalidAccounts
        {
            get
            {
                foreach (var account in this.GetAccounts())
                {
                    if (!this.removedAccounts.Contains(account) && !this.accountsMap.Any(mapping => mapping.Account == account))
                    {
                        yield return account;
                    }
                }
            }
        }

        public IEnumerable<IMailAccount> MailAccounts => this.accountsMap.Select(b => b.MailAccount);

        /// <summary>
        /// Returns null when the account is not mapped.
        /// </summary>
        public IMailAccount GetMailAccount(Account account)
        {
            return this.accountsMap.Where(b => b.Account == account).Select(a => a.MailAccount)
                .FirstOrDefault();
        }

        /// <summary>
        /// Matches on Account.Id rather than on the Account instance; returns null when nothing
        /// matches.
        /// </summary>
        public IMailAccount GetMailAccount(int accountId)
        {
            return this.accountsMap.Where(b => b.Account.Id == accountId).Select(a => a.MailAccount)
                .FirstOrDefault();
        }
        

        /// <summary>
        /// Forwards with the mail account as sender, not this application.
        /// </summary>
        private void MailAccount_StateChanged(object sender, MailAccountStateChangedEventArgs e)
        {
            this.AccountStateChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// The setter must run on the dispatcher thread, which VerifyAccess checks. It raises
        /// StateChanged only when the value actually changes and logs the old and new state.
        /// </summary>
        public ApplicationState State
        {
            get => this.state;

            private set
            {
                this.uiDispatcher.VerifyAccess();

                if (this.state != value)
                {
                    var oldState = this.state;
                    var eventArguments = new ApplicationStateChangedEventArgs { State = value };
                    this.state = value;

                    this.logger.Log(LogType.Debug, $"MailApplication: State changed from '{oldState}' to '{eventArguments.State}'.");
                    this.StateChanged?.Invoke(this, eventArguments);
                }
            }
        }
        
        public event EventHandler<MailAccountStateChangedEventArgs> AccountStateChanged;

        /// <summary>
        /// Closes both pools at the same time on thread-pool threads; the returned task completes
        /// when both have finished.
        /// </summary>
        private Task CloseDatabaseConnectionsAsync()
        {
            return Task.WhenAll(
                Task.Run(() => this.tempStoreConnectionPool.CloseAllConnections()),
                Task.Run(() => this.appStoreConnectionPool.CloseAllConnections()));
        }

        /// <summary>
        /// Lets only one GoOnlineAsync or GoOfflineAsync run at a time, so the State changes and
        /// per-account transitions of two calls do not interleave.
        /// </summary>
        private readonly SemaphoreSlim onlineOfflineLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Marks the application Online, then brings online every account under Premium, or only
        /// the default account under Free.
        /// </summary>
        public async Task GoOnlineAsync()
        {
            try
            {
                await this.onlineOfflineLock.WaitAsync();
                // The State setter calls VerifyAccess. The awaited WaitAsync resumes on the
                // captured context, so this line runs on the caller's thread.
                this.State = ApplicationState.Online;

                await this.ForeachMailAccountExecuteInParallelAsync(
                    async mailAccount =>
                    {
                        if (this.userManager.User.SubscriptionType == SubscriptionType.Premium ||
                            mailAccount.Account == this.DefaultAccount)
                        {
                            await mailAccount.GoOnlineAsync().ConfigureAwait(false);
                        }
                    });
            }
            finally
            {
                this.onlineOfflineLock.Release();
            }
        }

        /// <summary>
        /// Marks the application Offline and takes every mapped account offline with UserRequested,
        /// whatever the subscription.
        /// </summary>
        public async Task GoOfflineAsync()
        {
            try
            {
                await this.onlineOfflineLock.WaitAsync();
                this.State = ApplicationState.Offline;
                await this.ForeachMailAccountExecuteInParallelAsync(
                    async mailAccount =>
                    {
                        await mailAccount
                            .GoOfflineAsync(OfflineReason.UserRequested)
                            .ConfigureAwait(false);
                    });
            }
            finally
            {
                this.onlineOfflineLock.Release();
            }
        }

        /// <summary>
        /// Deletes DataDirectory/mail_temp.dat when it is present; any failure is logged and not
        /// rethrown.
        /// </summary>
        private void DeleteTempDatabaseFile()
        {
            try
            {
                var tempDatabaseFilePath = Path.Combine(this.settings.DataDirectory, DbName);
                if (File.Exists(tempDatabaseFilePath))
                {
                    File.Delete(tempDatabaseFilePath);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
            }
        }

        /// <summary>
        /// Rebuilds an account's mail storage: removes the account from the application, deletes
        /// and re-creates its mail storage, adds it back, and starts activation without awaiting
        /// it, with failures sent to the logger. Whether it was the default is read before removal
        /// so it can be reassigned afterwards.
        /// </summary>
        public async Task RepairAccount(Account account)
        {
            var wasDefaultAccount = this.DefaultAccount == account;
            await this.RemoveAccountAsync(account);
            this.storageManager.DeleteAccountMailStorage(account);
            this.storageManager.InitializeAccountStorage(account);
            this.AddAccount(account);
            this.ActivateAccountAsync(account).Forget(this.logger);
            if (wasDefaultAccount)
            {
                this.DefaultAccount = account;
            }
        }
    }
}

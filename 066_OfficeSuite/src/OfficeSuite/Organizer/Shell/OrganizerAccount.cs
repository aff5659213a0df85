/*
 * Gathers one stored account's mail, calendar and contacts parts behind a single object. Load
 * reads the AccountType flags from the account settings, calls the factory for each matching key,
 * and files each part in accountsMap under its interface. Run and the local-service, network,
 * migration and shutdown methods then fan out over those parts. AccountOrder is cached in a field
 * and saved through the account settings service. ShutdownAsync takes everything offline before
 * disposing the parts, and DisconnectFromDatabaseAsync closes the settings context only after
 * every part has disconnected.
 */
#nullable disable
namespace OfficeSuite.Organizer.Shell
{
    using OfficeSuite.Mail.Core;
    using OfficeSuite.Framework;
    using OfficeSuite.Organizer.Core;
    using OfficeSuite.Organizer.Core.Enums;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Core.Interfaces;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Organizer.Common;
    using OfficeSuite.Calendar.Core;
    using OfficeSuite.Contacts.Core;
    using OfficeSuite.Organizer.Common.Interfaces;
    using System.Threading.Tasks;
    using OfficeSuite.Organizer.Common.Enums;
    using OfficeSuite.Organizer.Configuration;
    using OfficeSuite.Organizer.Data;
    using OfficeSuite.Organizer.Storage;
    using OfficeSuite.Organizer.Storage.Data;
    using System.Threading;
    using IAccountCredentials = OfficeSuite.Mail.Core.IAccountCredentials;

    internal sealed class OrganizerAccount : IOrganizerAccount, IHasAccount, IEnumerable<IAccount>
    {
        /// <summary>
        /// Holds at most one part per kind, keyed by IMailAccount, ICalendarAccount or
        /// IContactsAccount as chosen in AddAccountInternal; Dictionary.Add throws if a second part
        /// of the same kind is added.
        /// </summary>
        private readonly Dictionary<Type, IAccount> accountsMap = new Dictionary<Type, IAccount>();
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IApplicationSettingsService applicationSettingsService;

        private readonly ILogger logger;
        private readonly IDispatcher uiDispatcher;
        private readonly IAccountSettingsDbContext accountSettingsDbContext;
        private readonly IGlobalSettings globalSettings;
        private readonly Dictionary<AccountType, Func<IAccount>> accountFactories;
        private readonly Func<Account, IAccountCredentials> accountCredentialsFactory;
        private readonly Func<Account, ICalendarAccountCredentials> calendarAccountCredentialsFactory;
        private readonly Func<Account, OfficeSuite.Contacts.Core.Credentials.IContactsAccountCredentials> contactsAccountCredentialsFactory;
        private readonly IOrganizerAccountBehavior organizerAccountBehavior;

        /// <summary>
        /// -1 means not yet known; the AccountOrder getter reads and, if needed, assigns the value
        /// on first use.
        /// </summary>
        private int accountOrder = -1;

        public OrganizerAccount(
            Account account,
            ILogger logger,
            IDispatcher uiDispatcher,
            IAccountSettingsService accountSettingsService,
            IApplicationSettingsService applicationSettingsService,
            IAccountSettingsDbContext accountSettingsDbContext,
            IGlobalSettings globalSettings,
            Dictionary<AccountType, Func<IAccount>> accountFactories,
            Func<Account, IAccountCredentials> accountCredentialsFactory,
            Func<Account, ICalendarAccountCredentials> calendarAccountCredentialsFactory,
            Func<Account, OfficeSuite.Contacts.Core.Credentials.IContactsAccountCredentials> contactsAccountCredentialsFactory,
            IOrganizerAccountBehavior organizerAccountBehavior)
        {
            this.Account = account;
            this.logger = logger;
            this.uiDispatcher = uiDispatcher;
            this.accountSettingsDbContext = accountSettingsDbContext;
            this.globalSettings = globalSettings;
            this.accountFactories = accountFactories;
            this.accountSettingsService = accountSettingsService;
            this.applicationSettingsService = applicationSettingsService;
            this.accountCredentialsFactory = accountCredentialsFactory;
            this.calendarAccountCredentialsFactory = calendarAccountCredentialsFactory;
            this.contactsAccountCredentialsFactory = contactsAccountCredentialsFactory;
            this.organizerAccountBehavior = organizerAccountBehavior;
        }

        public Account Account { get; set; }

        /// <summary>
        /// IsLocal and IsTemp compare this account's GUID with the special GUIDs in global
        /// settings; they drive the ordering defaults below and the user-account filtering in the
        /// accounts list.
        /// </summary>
        public bool IsLocal => globalSettings.LocalAccountGuid == Account.Guid;

        public bool IsTemp => globalSettings.TempAccountGuid == Account.Guid;

        /// <summary>
        /// Combines the type flags of all loaded parts; with no parts it is AccountType.None.
        /// </summary>
        public AccountType AccountType => accountsMap.Values.Select(x => x.AccountType).Aggregate(AccountType.None, (x, y) => x | y);

        /// <summary>
        /// Reads the stored order once and caches it. A stored -1 means no order was saved, so a
        /// default is assigned through the setter, which also saves it: 0 for the application's
        /// default account, int.MaxValue for the temp account, int.MaxValue - 1 for the local
        /// account, and otherwise the database Id, so a user account with Id 7 gets 7.
        /// </summary>
        public int AccountOrder
        {
            get
            {
                if (accountOrder == -1)
                {
                    accountOrder = accountSettingsService.GetValue<int>(AccountSettingsDefinitions.AccountOrder);
                    if (accountOrder == -1)
                    {
                        if (Account.Guid == applicationSettingsService.GetValue<string>(ApplicationSettingsDefinitions.DefaultAccountGuid))
                        {
                            AccountOrder = 0;
                        }
                        else
                        {
                            // These defaults put the temp account last and the local account just
                            // before it, behind user accounts ordered by Id.
                            AccountOrder = IsTemp ? int.MaxValue : IsLocal ? int.MaxValue - 1 : Account.Id;
                        }
                    }
                }

                return accountOrder;
            }
            set
            {
                // Only a changed value is written to the account settings, and the cache is
                // updated after the write.
                if (accountOrder != value)
                {
                    accountSettingsService.SetValue(AccountSettingsDefinitions.AccountOrder, value);
                    accountOrder = value;
                }
            }
        }

        /// <summary>
        /// Files a part under the first interface it matches, checked in the order mail, calendar,
        /// contacts; any other part type throws InvalidOperationException, which aborts Load.
        /// </summary>
        private void AddAccountInternal(IAccount account)
        {
            if (account is IMailAccount)
            {
                accountsMap.Add(typeof(IMailAccount), account);
            }
            else if (account is ICalendarAccount)
            {
                accountsMap.Add(typeof(ICalendarAccount), account);
            }
            else if (account is OfficeSuite.Contacts.Core.IContactsAccount)
            {
                accountsMap.Add(typeof(OfficeSuite.Contacts.Core.IContactsAccount), account);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private void Load(IAccount account)
        {
            AddAccountInternal(account);
        }

        /// <summary>
        /// Only adds parts, without running them; Run and the network methods act on whatever Load
        /// has put in accountsMap. Loading again adds the same kinds a second time, so
        /// Dictionary.Add throws.
        /// </summary>
        public void Load()
        {
            foreach (var account in LoadAccounts())
            {
                Load(account);
            }
        }

        /// <summary>
        /// Walks the factory keys, not the stored flags, so a stored flag without a factory is
        /// ignored. None is excluded because HasFlag(None) is true for every value, and a key with
        /// several bits is used only when all of them are stored. Example: stored flags naming two
        /// of three keyed kinds create exactly those two parts.
        /// </summary>
        private IEnumerable<IAccount> LoadAccounts()
        {
            AccountType accountType = accountSettingsService.GetValue<AccountType>(AccountSettingsDefinitions.AccountType);
            var result = new List<IAccount>();
            foreach (var constructor in accountFactories.Keys)
            {
                if (constructor != AccountType.None && accountType.HasFlag(constructor))
                {
                    IAccount account = LoadAccountInternal(constructor);
                    result.Add(account);
                }
            }

            return result;
        }

        private IAccount LoadAccountInternal(AccountType accountType)
        {
            // Returns null when no factory is registered; LoadAccounts only passes keys taken from
            // accountFactories, so that branch is not reached from there.
            IAccount account = null;
            if (accountFactories.ContainsKey(accountType))
            {
                account = accountFactories[accountType]();
            }

            return account;
        }

        /// <summary>
        /// Each part is cleaned and then has its local folders ensured before the next part starts;
        /// parts run one after another.
        /// </summary>
        public void Run()
        {
            foreach (var account in accountsMap.Values)
            {
                Run(account);
            }
        }

        private void Run(IAccount account)
        {
            account.CleanDatabase();
            account.EnsureLocalFolders();
        }

        /// <summary>
        /// Looks up by the exact type T, so only the three key interfaces find anything; asking for
        /// a derived or other interface returns null even when a loaded part implements it.
        /// </summary>
        public T GetAccount<T>()
            where T : class
        {
            if (accountsMap.ContainsKey(typeof(T)))
            {
                return accountsMap[typeof(T)] as T;
            }

            return default(T);
        }

        /// <summary>
        /// All parts' offline tasks and the behavior's offline call finish before any part is
        /// disposed; disposal then goes one part at a time.
        /// </summary>
        private async Task DestroyInternalAsync()
        {
            await GoOfflineAsync(OfflineReason.ShutDown);

            foreach (var account in accountsMap.Values)
            {
                DestroyAccountInternal(account);
            }
        }

        private void DestroyAccountInternal(IAccount account)
        {
            var displayName = account?.DisplayName;
            this.logger.LogInfo($"Application {displayName} {account.AccountType} Account deactivation started");
            using (new PerformanceMonitor(this.logger, $"OrganizerAccount.DestroyInternalAsync {displayName} {account.AccountType}: account dispose"))
            {
                account.Dispose();
            }
            this.logger.LogInfo($"Application {displayName} {account.AccountType} deactivation completed");
        }

        public Task ShutdownAsync()
        {
            return DestroyInternalAsync();
        }

        /// <summary>
        /// Parts disconnect concurrently, and the account settings context is disposed only after
        /// all of them finish. The context must be a DataContext or the cast throws
        /// InvalidCastException; disposal runs on a thread-pool thread through Task.Run.
        /// </summary>
        public async Task DisconnectFromDatabaseAsync()
        {
            var disconnectFromDatabaseTasks = new List<Task>();
            foreach (var account in accountsMap.Values)
            {
                disconnectFromDatabaseTasks.Add(account.DisconnectFromDatabaseAsync());
            }
            await Task.WhenAll(disconnectFromDatabaseTasks);

            using (new PerformanceMonitor(this.logger, $"OrganizerAccount.DisconnectFromDatabaseAsync {this.Account?.Guid}: account settings connection pool shutdown"))
            {
                await Task.Run(() => ((DataContext)accountSettingsDbContext).Dispose());
            }
        }

        public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults)
        {
            foreach (var account in accountsMap.Values)
            {
                account.ProcessMigrationResults(migrationResults);
            }
        }

        /// <summary>
        /// Works synchronously and returns an already completed task. Credentials of all three
        /// kinds are deleted for this Account whether or not that kind of part was loaded, since
        /// each credentials object comes from its factory, not from accountsMap.
        /// </summary>
        public Task DeleteAccountCredentialsAsync()
        {
            DeleteMailAccountData();
            DeleteCalendarAccountData();
            DeleteContactsAccountData();

            return Task.CompletedTask;
        }

        private void DeleteMailAccountData()
        {
            var commonAccountCredentials = accountCredentialsFactory(Account);
            commonAccountCredentials.DeleteIncomingCredentials();
            commonAccountCredentials.DeleteOutgoingCredentials();
        }

        private void DeleteCalendarAccountData()
        {
            var accountCredentials = calendarAccountCredentialsFactory(Account);
            accountCredentials.DeleteCredentials();
        }

        private void DeleteContactsAccountData()
        {
            var accountCredentials = contactsAccountCredentialsFactory(Account);
            accountCredentials.DeleteCredentials();
        }

        /// <summary>
        /// Parts already reporting LocalServicesRunning are skipped; the rest start concurrently,
        /// and the method completes when all have started. StopLocalServicesAsync below has no such
        /// check and stops every part.
        /// </summary>
        public async Task StartLocalServicesAsync()
        {
            List<Task> accountTasks = new List<Task>();
            foreach (var account in this.accountsMap.Values)
            {
                if (!account.LocalServicesRunning)
                {
                    accountTasks.Add(account.StartLocalServicesAsync(default(CancellationToken)));
                }
            }

            await Task.WhenAll(accountTasks);
        }

        public async Task StopLocalServicesAsync()
        {
            List<Task> accountTasks = new List<Task>();
            foreach (var account in this.accountsMap.Values)
            {
                accountTasks.Add(account.StopLocalServicesAsync(default(CancellationToken)));
            }

            await Task.WhenAll(accountTasks.ToArray());
        }

        /// <summary>
        /// Part tasks are started first; then the behavior, when it is an INetworkService, is taken
        /// offline and awaited inside the performance monitor. The part tasks are awaited only
        /// after the monitor is disposed, so the logged time may not cover their completion. The
        /// monitor label uses the first part's display name, or NoName when no parts are loaded.
        /// </summary>
        public async Task GoOfflineAsync(OfflineReason offlineReason, CancellationToken cancellationToken = default)
        {
            List<Task> tasks = new List<Task>();
            var businessLogicName = this.accountsMap.Values.FirstOrDefault()?.DisplayName ?? "NoName";

            using (new PerformanceMonitor(this.logger, $"OrganizerAccount.GoOfflineAsync {businessLogicName}"))
            {
                foreach (var account in this.accountsMap.Values)
                {
                    tasks.Add(account.GoOfflineAsync(offlineReason, cancellationToken));
                }

                if (organizerAccountBehavior is INetworkService organizerNetworkBehavior)
                {
                    await organizerNetworkBehavior.GoOfflineAsync(cancellationToken);
                }
            }
            
            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Runs in the opposite order to GoOfflineAsync: the behavior goes online first and is
        /// awaited, then only parts not already online are started concurrently.
        /// </summary>
        public async Task GoOnlineAsync(CancellationToken cancellationToken = default)
        {
            List<Task> tasks = new List<Task>();

            if (organizerAccountBehavior is INetworkService organizerNetworkBehavior)
            {
                await organizerNetworkBehavior.GoOnlineAsync(cancellationToken);
            }

            foreach (var account in this.accountsMap.Values)
            {
                if (!account.IsOnline)
                {
                    tasks.Add(account.GoOnlineAsync(cancellationToken));
                }
            }

            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Yields the loaded parts themselves, so a foreach over an OrganizerAccount visits its
        /// mail, calendar and contacts parts.
        /// </summary>
        public IEnumerator<IAccount> GetEnumerator()
        {
            return accountsMap.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Connects one contacts account's spooler, database context, indexer and change observables to a
 * single set of public events. The constructor subscribes to all of these sources, and
 * Dispose(true) unsubscribes them. Each handler wraps its change in an event-args object and
 * passes it to AddToEventsBuffer. RaiseEvent later maps each buffered object, by its runtime type,
 * to the matching event, and every release of the database write lock triggers
 * ExecuteBufferedEvents. Remote services start the polling service and then activate the spooler,
 * while local services only activate the indexer. Spooler network and operation status changes are
 * marshalled onto the main-thread dispatcher before they touch account state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Accounts;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Tasks;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Protocols.Http.Contracts;
using ColumnValue = OfficeSuite.Organizer.Data.ColumnValue<OfficeSuite.Contacts.Storage.Entities.FolderColumn>;
using DataItem = OfficeSuite.Organizer.Common.Interfaces.IFolder;
using DatasetArgsType = OfficeSuite.Organizer.Storage.Enums.DatasetArgsType;


namespace OfficeSuite.Contacts.Core
{
    /// <summary>
    /// Abstract base for contacts accounts. Subclasses can react to folder and network changes
    /// through the virtual hooks OnFoldersAdded, OnFolderDeleted, OnFoldersModified and
    /// OnSpoolerNetworkStatusChanged, which run alongside the buffered events raised here.
    /// </summary>
    internal abstract class ContactsAccount : AccountBase, IContactsAccount
    {
        private readonly object statusLock;
        protected readonly IContactsSpooler spooler;
        private readonly IContactsFolderStructure folderStructure;
        private readonly IContactsAccountCredentials contactsAccountCredentials;
        private readonly IAuthenticationProvider authenticationProvider;
        private readonly IContactsAccountDbContext dbContext;
        private readonly IContactsAccountIndexDbContext indexDbContext;
        private readonly IContactsIndexer contactsIndexer;
        /// <summary>
        /// Holds the polling service and the three observable subscriptions made in the
        /// constructor, so a single Dispose call in Dispose(true) stops all of them together.
        /// </summary>
        private readonly QuareFen.CompositeDisposable subscriptions = new();
        private readonly IPollingService pollingService;
        /// <summary>
        /// Null until IsOauth is first read, then fixed for the lifetime of this instance; a
        /// refresh token saved after that first read does not change the cached answer.
        /// </summary>
        private bool? isOauth;
        private bool isSynchronizing;

        public string UserName => contactsAccountCredentials.Username;

        public bool LocalServicesRunning { get; private set; }

        public AccountType AccountType => AccountType.Contacts;

        /// <summary>
        /// Backed by account settings rather than a field, so every read and write goes through the
        /// settings service and is visible to anything else that reads the same setting.
        /// </summary>
        public override string DisplayName
        {
            get => accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsDisplayName);
            set => accountSettingsService.SetValue(ContactsAccountSettingsDefinitions.ContactsDisplayName, value);
        }

        public IContactsService Contacts { get; }

        public IContactsEmailService ContactsEmails { get; }

        public IGroupsDataService Groups { get; }

        /// <summary>
        /// Gmail (CardDAV) accounts need migration only when they are on OAuth with the Gmail provider.
        /// Exchange accounts need it when no server address is stored; empty or whitespace-only
        /// counts as missing.
        /// </summary>
        public bool NeedsOAuthMigration =>
            (ContactsAccountType is ContactsAccountType.CardDav && IsGmail) ||
            (ContactsAccountType is ContactsAccountType.Exchange &&
             string.IsNullOrWhiteSpace(
                 accountSettingsService.GetValue<string>(ContactsAccountSettingsDefinitions
                     .ContactsServerAddress)));

        /// <summary>
        /// Both conditions must hold: an account whose provider type is Gmail but has no refresh
        /// token gives false.
        /// </summary>
        private bool IsGmail =>
            IsOauth && ServerProviderType is ServerProviderType.Gmail;

        public ContactsAccountType ContactsAccountType =>
            accountSettingsService.GetValue<ContactsAccountType>(ContactsAccountSettingsDefinitions.ContactsAccountType);

        public bool IsLocal => ContactsAccountType == ContactsAccountType.Local;

        public string Name => DisplayName;

        public IContactsFolderDataService Folders { get; }
        
        IFolderDataService<IFolder> IAccount.Folders => Folders;

        public IEmailContactService EmailContacts { get; }

        public IContactsCommandsExecutor Commands { get; }

        /// <summary>
        /// True only when a refresh token is stored and is non-empty; a null or empty token gives
        /// false. The result is cached on the first read through the null-coalescing assignment.
        /// </summary>
        public bool IsOauth => isOauth ??= !string.IsNullOrEmpty(accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken));

        public string OutgoingServerAddress { get; set; }

        public int OutgoingServerPort { get; set; }

        public IContactsAccountSettings Settings { get; }

        public IContactsDeserializer ContactsDeserializer { get; }

        /// <summary>
        /// Read from account settings on every access; nothing is cached here.
        /// </summary>
        public DateTime? LastSyncDateUtc =>
            accountSettingsService.GetValue<DateTime>(ContactsAccountSettingsDefinitions.LastSyncDateTimeUTC);

        public event EventHandler<ContactCreatedEventArgs> ContactCreated;
        public event EventHandler<ContactUpdatedEventArgs> ContactUpdated;
        public event EventHandler<ContactDeletedEventArgs> ContactDeleted;
        public event EventHandler<ContactIndexedEventArgs> ContactIndexed;
        public event EventHandler<GroupCreatedEventArgs> GroupCreated;
        public event EventHandler<GroupUpdatedEventArgs> GroupUpdated;
        public event EventHandler<GroupDeletedEventArgs> GroupDeleted;
        public event EventHandler<EventArgs> IsSynchronizingChanged;
        public event EventHandler<FolderCreated<IFolder>> FolderCreated;
        public event EventHandler<FoldersDeleted<IFolder>> FoldersDeleted;
        public event EventHandler<FolderUpdated<IFolder>> FolderUpdated;
        public event EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted;
        public event EventHandler<FolderSynchronizationCompleted> FolderSynchronizationCompleted;

        /// <summary>
        /// The setter raises IsSynchronizingChanged on every assignment, even when the value does
        /// not change, so a full SynchronizeAsync run fires it twice: once for true and once for
        /// false.
        /// </summary>
        public bool IsSynchronizing
        {
            get => isSynchronizing;
            set
            {
                isSynchronizing = value;
                IsSynchronizingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Set once in the constructor from the SupportsFolderManipulation setting; assigning it
        /// later changes only this instance and does not write back to settings.
        /// </summary>
        public bool CanManipulateFolders { get; set; }

        public IItemSearchService Search { get; }

        protected ContactsAccount(
            ILogger logger,
            IDispatcher mainThreadDispatcher,
            IGlobalSettings settings,
            Account account,
            IAccountSettingsService accountSettingsService,
            IPollingService pollingService,
            IContactsSpooler spooler,
            IContactsService contacts,
            IGroupsDataService groups,
            IContactsFolderStructure folderStructure,
            IContactsFolderDataService contactsFolderDataService,
            IObservable<ContactEventArgs> contactsObservable,
            IObservable<GroupEventArgs> groupsObservable,
            IContactsEmailService contactsEmailService,
            IContactsAccountCredentials contactsAccountCredentials,
            IAuthenticationProvider authenticationProvider,
            IEmailContactService emailContactService,
            IContactsCommandsExecutor commands,
            ISearchService searchService,
            IContactsAccountDbContext dbContext,
            IContactsAccountIndexDbContext indexDbContext,
            IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
            IContactsAccountSettings contactsAccountSettings,
            IContactsDeserializer contactsDeserializer,
            IContactsIndexer contactsIndexer,
            IEventsBuffer eventsBuffer,
            IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
            : base(logger, 
                mainThreadDispatcher, 
                settings, 
                account, 
                accountSettingsService, 
                eventsBuffer, 
                remoteItemIdMapProvider)
        {
            // Statements after this point only store the injected services, subscribe handlers and
            // capture settings; nothing here contacts the server.
            statusLock = new object();

            Contacts = contacts;
            Groups = groups;
            Folders = contactsFolderDataService;
            ContactsEmails = contactsEmailService;
            Search = searchService;
            Settings = contactsAccountSettings;
            ContactsDeserializer = contactsDeserializer;
            this.pollingService = pollingService;
            this.spooler = spooler;
            this.folderStructure = folderStructure;
            this.contactsAccountCredentials = contactsAccountCredentials;
            this.authenticationProvider = authenticationProvider;
            this.dbContext = dbContext;
            this.indexDbContext = indexDbContext;
            this.contactsIndexer = contactsIndexer;
            EmailContacts = emailContactService;
            Commands = commands;

            // These spooler handlers hold a reference back to this account, and Dispose(true)
            // detaches each one again.
            spooler.NetworkStatusChanged += Spooler_NetworkStatusChanged;
            spooler.OperationStatusChanged += Spooler_OperationStatusChanged;
            spooler.AuthenticationError += Spooler_AuthenticationError;
            spooler.FolderSynchronizationCompleted += Spooler_FolderSynchronizationCompleted;
            spooler.Error += Spooler_Error;
            
            // Repository change notifications for folders are turned into FolderCreated,
            // FolderUpdated and FoldersDeleted events for subscribers.
            dbContext.Folders.AddedItemIds += FolderRepository_AddedItems;
            dbContext.Folders.ModifiedItemIds += Folders_ModifiedItemIds;
            dbContext.Folders.RemovedItems += FolderRepository_RemovedItems;
            
            // Deletions reported by the database context go through OnContactEvent and
            // OnGroupEvent, so subscribers see them in the same form as deletions that arrive
            // through the observables.
            dbContext.ContactsDeleted += DbContext_ContactsDeleted;
            dbContext.GroupsDeleted += DbContext_GroupsDeleted;

            CanManipulateFolders = accountSettingsService.GetValue<bool>(ContactsAccountSettingsDefinitions.SupportsFolderManipulation);

            // The polling service is added to the subscriptions, so disposing the account also
            // disposes it.
            subscriptions.Add(pollingService);
            subscriptions.Add(contactsObservable.Subscribe(OnContactEvent));
            subscriptions.Add(groupsObservable.Subscribe(OnGroupEvent));
            subscriptions.Add(synchronizationCompletedObservable.Subscribe(OnSynchronizationCompleted));
            contactsIndexer.ContactIndexed += ContactsIndexer_ContactIndexed;
            // Each release of the database write lock runs ExecuteBufferedEvents, so events queued
            // while data was being written get their chance to be raised once the write finishes.
            dbContext.WriteLockReleased += MailAccountDbContext_WriteLockReleased;
        }

        /// <summary>
        /// Passes the folder id and the previous sync date through the buffer so subscribers can
        /// compare the old sync date against the new state.
        /// </summary>
        private void Spooler_FolderSynchronizationCompleted(object sender, SpoolerFolderSynchronizationCompleted e) =>
            AddToEventsBuffer(new FolderSynchronizationCompleted(e.FolderId, e.OldSyncDate));

        /// <summary>
        /// Raises one Deleted contact event per contact, in list order; an empty list raises
        /// nothing.
        /// </summary>
        private void DbContext_ContactsDeleted(
            object sender,
            IReadOnlyList<Contact> e)
        {
            foreach (var contact in e)
                OnContactEvent(new ContactEventArgs
                {
                    Type = DatasetArgsType.Deleted,
                    Contact = contact
                });
        }

        private void DbContext_GroupsDeleted(
            object sender,
            IReadOnlyList<GroupMinData> e)
        {
            foreach (var group in e)
                OnGroupEvent(new GroupEventArgs
                {
                    Type = DatasetArgsType.Deleted,
                    Group = group
                });
        }

        /// <summary>
        /// The boolean argument is ignored; any release of the write lock triggers a flush attempt.
        /// </summary>
        private void MailAccountDbContext_WriteLockReleased(object sender, bool e) =>
            ExecuteBufferedEvents();

        public void CleanDatabase() { }

        /// <summary>
        /// Disposes both database contexts in parallel on the thread pool. The casts throw
        /// InvalidCastException if either context is not a DataContext. The event handlers attached
        /// to dbContext stay attached until Dispose(true).
        /// </summary>
        public Task DisconnectFromDatabaseAsync() =>
            Task.WhenAll(Task.Run(() => ((DataContext)dbContext).Dispose()), Task.Run(() => ((DataContext)indexDbContext).Dispose()));

        /// <summary>
        /// The IsDisposed guard means handlers are detached at most once, and only when disposing
        /// is true. base.Dispose is called in every case, including repeated calls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    spooler.NetworkStatusChanged -= Spooler_NetworkStatusChanged;
                    spooler.OperationStatusChanged -= Spooler_OperationStatusChanged;
                    spooler.AuthenticationError -= Spooler_AuthenticationError;
                    spooler.FolderSynchronizationCompleted -= Spooler_FolderSynchronizationCompleted;
                    spooler.Error -= Spooler_Error;
                    // The WriteLockReleased handler attached in the constructor is detached
                    // here as well.
                    dbContext.WriteLockReleased -= MailAccountDbContext_WriteLockReleased;
                    contactsIndexer.ContactIndexed -= ContactsIndexer_ContactIndexed;

                    // These detach the folder repository handlers attached in the constructor, one
                    // for each of added, modified and removed.
                    dbContext.Folders.AddedItemIds -=FolderRepository_AddedItems;
                    dbContext.Folders.ModifiedItemIds -= Folders_ModifiedItemIds;
                    dbContext.Folders.RemovedItems -= this.FolderRepository_RemovedItems;

                    dbContext.ContactsDeleted -= DbContext_ContactsDeleted;
                    dbContext.GroupsDeleted -= DbContext_GroupsDeleted;

                    // This also disposes the polling service, because it was added to the
                    // subscriptions in the constructor.
                    subscriptions.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        public void EnsureLocalFolders()
        {
            folderStructure.EnsureLocalFolders();
        }

        /// <summary>
        /// The base runs first, then polling starts, then the spooler is activated. The
        /// cancellation token reaches only the first two steps.
        /// </summary>
        protected override async Task OnStartingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            await base.OnStartingRemoteServicesAsync(cancellationToken);

            await pollingService.StartAsync(cancellationToken);
            await ((IAsyncActivatable)spooler).ActivateAsync();
        }

        /// <summary>
        /// Stops in the same order as startup: base first, then polling, then spooler deactivation.
        /// </summary>
        protected override async Task OnStoppingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            await base.OnStoppingRemoteServicesAsync(cancellationToken);

            await pollingService.StopAsync(cancellationToken);
            await ((IAsyncActivatable)spooler).DeactivateAsync();
        }

        /// <summary>
        /// The pattern `is not { IsRoot: false }` matches both a missing folder (null) and a root
        /// folder, and either case returns without doing anything. Failures of the open command are
        /// logged and swallowed, so callers never see an exception from it.
        /// </summary>
        public async Task OpenFolder(ulong folderId, CancellationToken cancellationToken = default)
        {
            var folder = dbContext.Folders.Find(folderId);
            if (folder is not { IsRoot: false })
            {
                return;
            }

            try
            {
                await Commands.ExecuteOpenFolderAsync(folder.Id);
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }

        public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults)
        {
        }

        /// <summary>
        /// Repeated calls do nothing while LocalServicesRunning is true. The flag is set only after
        /// indexer activation completes, so if activation throws, the flag stays false and a later
        /// call tries again.
        /// </summary>
        public async Task StartLocalServicesAsync(CancellationToken cancellationToken)
        {
            if (!LocalServicesRunning)
            {
                var otherDisposables = new List<Task>
                {
                    contactsIndexer.ActivateAsync(),
                };

                await Task.WhenAll(otherDisposables);

                LocalServicesRunning = true;
            }
        }

        /// <summary>
        /// Mirrors StartLocalServicesAsync: the call does nothing unless running, and the flag is
        /// cleared only after the indexer has deactivated.
        /// </summary>
        public async Task StopLocalServicesAsync(CancellationToken cancellationToken)
        {
            if (LocalServicesRunning)
            {
                var otherDisposables = new List<Task>
                {
                    contactsIndexer.DeactivateAsync(),
                };

                await Task.WhenAll(otherDisposables);

                LocalServicesRunning = false;
            }
        }

        /// <summary>
        /// Runs the folder tree sync through the commands executor at foreground priority.
        /// </summary>
        public Task SyncFolderTreeAsync()
        {
            return Commands.SyncFolderTreeAsync(ExecutionPriority.Foreground, false);
        }

        /// <summary>
        /// Returns at once unless the account is Online and not already synchronizing. The finally
        /// block resets the flag even when polling throws or is cancelled, so a failed run does not
        /// block later calls.
        /// </summary>
        public async Task SynchronizeAsync(CancellationToken cancellationToken)
        {
            if (NetworkStatus != NetworkStatus.Online || IsSynchronizing)
                return;

            try
            {
                IsSynchronizing = true;

                await pollingService.PollImmediatelyAsync(cancellationToken);
            }
            finally
            {
                IsSynchronizing = false;
            }
        }

        /// <summary>
        /// The status is read on the spooler's thread before dispatching, so the value applied is
        /// the one current when the event fired. The dispatched work is skipped if the account was
        /// disposed in the meantime.
        /// </summary>
        private void Spooler_NetworkStatusChanged(object sender, EventArgs e)
        {
            var spoolerNetworkStatus = spooler.NetworkStatus;

            mainThreadDispatcher.InvokeAsync(() =>
            {
                if (IsDisposed)
                    return;
                OnSpoolerNetworkStatusChanged(spoolerNetworkStatus);
            });
        }

        /// <summary>
        /// ServerBusy is cleared for any status other than ServerBusy; when the status is
        /// ServerBusy, the existing ServerBusy value is kept as it is.
        /// </summary>
        private void Spooler_OperationStatusChanged(object sender, EventArgs e)
        {
            var opStatus = spooler.OperationStatus;

            mainThreadDispatcher.InvokeAsync(() =>
            {
                if (IsDisposed)
                    return;
                if (opStatus != OperationStatus.ServerBusy)
                    ServerBusy = null;
                OperationStatus = opStatus;
            });
        }

        /// <summary>
        /// Override this to react to spooler connectivity changes; it runs on the main-thread
        /// dispatcher after the disposal check.
        /// </summary>
        protected virtual void OnSpoolerNetworkStatusChanged(NetworkStatus spoolerNetworkStatus)
        {
            NetworkStatus = spoolerNetworkStatus;
        }

        /// <summary>
        /// OfflineReason is set before going offline. OnAuthenticationError runs only if
        /// GoOfflineAsync succeeds; if it throws, the error is logged and the authentication error
        /// is not raised.
        /// </summary>
        private void Spooler_AuthenticationError(object sender, AuthenticationErrorEventArgs e)
        {
            DispatcherInvokeIfNecessary(async () =>
            {
                OfflineReason = OfflineReason.AuthenticationFailed;

                try
                {
                    await GoOfflineAsync(OfflineReason.AuthenticationFailed, CancellationToken.None);

                    OnAuthenticationError(e);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);
                }
            });
        }

        /// <summary>
        /// Logs and wakes the indexer before looking at the type, so even an unsupported type is
        /// logged. Each supported type is wrapped in account-tagged args and buffered. Any other
        /// type throws InvalidOperationException.
        /// </summary>
        private void OnContactEvent(ContactEventArgs args)
        {
            logger.LogInfo(
                $"{nameof(ContactsAccount)}.{nameof(OnContactEvent)} ; Type: {args.Type} ; Id: {args.Contact.Id} ; Account: {Account.Guid}");

            contactsIndexer.WakeUp();

            switch (args.Type)
            {
                case DatasetArgsType.Created:
                    AddToEventsBuffer(new ContactCreatedEventArgs
                    {
                        Account = Account,
                        Contact = args.Contact
                    });
                    break;
                case DatasetArgsType.Updated:
                    AddToEventsBuffer(new ContactUpdatedEventArgs
                    {
                        Account = Account,
                        Contact = args.Contact,
                        OriginalContact = args.OriginalContact
                    });
                    break;
                case DatasetArgsType.Deleted:
                    AddToEventsBuffer(new ContactDeletedEventArgs
                    {
                        Account = Account,
                        Contact = args.Contact
                    });
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported args type {args.Type}");
            }
        }

        /// <summary>
        /// Works the same way as OnContactEvent, but for groups: log, wake the indexer, buffer one
        /// event per change, and throw on an unknown type.
        /// </summary>
        private void OnGroupEvent(GroupEventArgs args)
        {
            logger.LogInfo(
                $"{nameof(ContactsAccount)}.{nameof(OnGroupEvent)} ; Type: {args.Type} ; Id: {args.Group.Id} ; Account: {Account.Guid}");

            contactsIndexer.WakeUp();

            switch (args.Type)
            {
                case DatasetArgsType.Created:
                    AddToEventsBuffer(new GroupCreatedEventArgs
                    {
                        Account = Account,
                        Group = args.Group
                    });
                    break;
                case DatasetArgsType.Updated:
                    AddToEventsBuffer(new GroupUpdatedEventArgs
                    {
                        Account = Account,
                        Group = args.Group,
                        OriginalGroup = args.OriginalGroup
                    });
                    break;
                case DatasetArgsType.Deleted:
                    AddToEventsBuffer(new GroupDeletedEventArgs
                    {
                        Account = Account,
                        Group = args.Group
                    });
                    break;
                default:
                    throw new InvalidOperationException($"Unsupported args type {args.Type}");
            }
        }

        /// <summary>
        /// Loads the folders by id, runs the subclass hook first, and then buffers one
        /// FolderCreated event for each folder that was found.
        /// </summary>
        private void FolderRepository_AddedItems(object sender, DataItemIdsEventArgs e)
        {
            var folders = dbContext.Folders.Find(e.Ids);
            OnFoldersAdded(folders);

            foreach (var newFolder in folders)
            {
                AddToEventsBuffer(new FolderCreated<DataItem>
                {
                    Folder = newFolder,
                });
            }
        }

        protected virtual void OnFoldersAdded(IEnumerable<Folder> folders)
        {
        }

        /// <summary>
        /// Buffers a single FoldersDeleted event for the whole list and then calls the hook. This
        /// is the reverse of the order used for added folders.
        /// </summary>
        private void FolderRepository_RemovedItems(object sender, IReadOnlyList<Folder> e)
        {
            AddToEventsBuffer(new FoldersDeleted<DataItem>
            {
                Folders = e,
            });

            OnFolderDeleted(e);
        }

        protected virtual void OnFolderDeleted(IEnumerable<Folder> folders)
        {
        }

        /// <summary>
        /// Example: GroupValuesById holds ids 5 and 9, and folder 9 is no longer in the repository.
        /// Id 9 is skipped, so only one FolderUpdated event is buffered, for folder 5. The hook
        /// then receives only folder 5 but the full modifications dictionary, including id 9. If no
        /// folder is found at all, the list stays null and the hook is not called.
        /// </summary>
        private void Folders_ModifiedItemIds(object sender, DataItemsChangedEventArgs<FolderColumn> e)
        {
            List<Folder> folders = null;

            foreach (var item in e.GroupValuesById)
            {
                var folder = dbContext.Folders.Find(item.Key);
                if (folder is null)
                {
                    continue;
                }
            
                // The list is created lazily, with capacity for every id, so nothing is allocated
                // when all the ids are missing.
                folders ??= new List<Folder>(e.GroupValuesById.Count);
                folders.Add(folder);
            
                // A HashSet is used so that a column changed more than once in the same batch
                // appears only once among the updated properties.
                HashSet<string> updatedProperties = new();
            
                foreach (var c in item.Value)
                {
                    updatedProperties.Add(dbContext.Folders.GetColumnName(c.Column));
                }
            
                AddToEventsBuffer(new FolderUpdated<DataItem>
                {
                    Folder = folder,
                    UpdatedProperties = updatedProperties,
                });
            }

            if (folders != null)
            {
                OnFoldersModified(folders, e.GroupValuesById);
            }
        }

        protected virtual void OnFoldersModified(
            IEnumerable<Folder> folders,
            IReadOnlyDictionary<ulong, List<ColumnValue>> modifications)
        {
        }

        /// <summary>
        /// Only non-local accounts are handled. The credentials are saved first, and the in-memory
        /// copy is refreshed only when the provider is a BasicAuthenticationProvider. Other
        /// providers keep their current in-memory credentials. For a local account, nothing is
        /// saved.
        /// </summary>
        public void UpdateCredentials(string newUserName, string newPassword)
        {
            if (IsLocal == false)
            {
                logger.LogError($"ContactsAccount.UpdateCredentials(): Updating credentials for contacts account with username {newUserName}");
                contactsAccountCredentials.SaveCredentials(newUserName, newPassword);
                logger.LogError($"ContactsAccount.UpdateCredentials(): Updated credentials for contacts account with username {newUserName}");

                if (authenticationProvider is Protocols.Http.BasicAuthenticationProvider basicAuthenticationProvider)
                {
                    logger.LogError("ContactsAccount.UpdateCredentials(): Updated in-memory credentials for this account");
                    basicAuthenticationProvider.UpdateCredentials(newUserName, newPassword);
                }
                else
                {
                    logger.LogError("ContactsAccount.UpdateCredentials(): Failed to update in-memory credentials. Authenticationprovider is not BasicAuthenticationProvider");
                }
                return;
            }
            logger.LogError($"ContactsAccount.UpdateCredentials(): Account {newUserName} is local contacts account. Skipping logic");
        }

        /// <summary>
        /// Sync-completion args go into the buffer unchanged, so they are raised in order with the
        /// other buffered events.
        /// </summary>
        private void OnSynchronizationCompleted(SynchronizationCompletedEventArgs args)
        {
            AddToEventsBuffer(args);
        }

        /// <summary>
        /// Matches on runtime type and raises the corresponding event. A buffered object whose type
        /// is not listed is dropped without any error. The generic folder cases match only the
        /// DataItem instantiation.
        /// </summary>
        protected override void RaiseEvent(object currentEvent)
        {
            switch (currentEvent)
            {
                case ContactIndexedEventArgs c:
                    ContactIndexed?.Invoke(this, c);
                    break;
                case ContactCreatedEventArgs c:
                    ContactCreated?.Invoke(this, c);
                    break;
                case ContactUpdatedEventArgs c:
                    ContactUpdated?.Invoke(this, c);
                    break;
                case ContactDeletedEventArgs c:
                    ContactDeleted?.Invoke(this, c);
                    break;
                case GroupCreatedEventArgs c:
                    GroupCreated?.Invoke(this, c);
                    break;
                case GroupUpdatedEventArgs c:
                    GroupUpdated?.Invoke(this, c);
                    break;
                case GroupDeletedEventArgs c:
                    GroupDeleted?.Invoke(this, c);
                    break;
                case FolderCreated<DataItem> c:
                    FolderCreated?.Invoke(this, c);
                    break;
                case FolderUpdated<DataItem> c:
                    FolderUpdated?.Invoke(this, c);
                    break;
                case FoldersDeleted<DataItem> c:
                    FoldersDeleted?.Invoke(this, c);
                    break;
                case SynchronizationCompletedEventArgs c:
                    SynchronizationCompleted?.Invoke(this, c);
                    break;
                case FolderSynchronizationCompleted c:
                    FolderSynchronizationCompleted?.Invoke(this, c);
                    break;
            }
        }

        /// <summary>
        /// Indexer notifications are buffered like the other changes instead of being raised
        /// immediately.
        /// </summary>
        private void ContactsIndexer_ContactIndexed(object sender, ContactIndexedEventArgs eventArgs)
        {
            AddToEventsBuffer(eventArgs);
        }

        /// <summary>
        /// Delegates to the commands executor at foreground priority, passing the caller's
        /// cancellation token.
        /// </summary>
        protected override Task SyncFolderServerToClient(
            ulong folderId,
            ExecutionPriority executionPriority, 
            CancellationToken cancellationToken)
        {
            return Commands.ExecuteSyncFolderServerToClientAsync(folderId, ExecutionPriority.Foreground, cancellationToken);
        }

        /// <summary>
        /// The explicit IAccount members below forward to the inherited members, so consumers that
        /// use the interface see the same state and events as those that use the class.
        /// </summary>
        Account IAccount.Account => Account;

        bool IAccount.IsTemp => IsTemp;
        bool IAccount.IsOnline => IsOnline;

        Task IAccount.GoOnlineAsync(CancellationToken cancellationToken) => GoOnlineAsync(cancellationToken);

        Task IAccount.GoOfflineAsync(OfflineReason offlinReason, CancellationToken cancellationToken) => GoOfflineAsync(offlinReason, cancellationToken);

        /// <summary>
        /// Subscribing through IAccount attaches the handler directly to the inherited event, so
        /// removing it through either path detaches the same delegate.
        /// </summary>
        event EventHandler<EventArgs> IAccount.OfflineReasonChanged
        {
            add => OfflineReasonChanged += value;
            remove => OfflineReasonChanged -= value;
        }

        event EventHandler<EventArgs> IAccount.NetworkStatusChanged
        {
            add => NetworkStatusChanged += value;
            remove => NetworkStatusChanged -= value;
        }

        event EventHandler<EventArgs> IAccount.OperationStatusChanged
        {
            add => OperationStatusChanged += value;
            remove => OperationStatusChanged -= value;
        }

        event EventHandler<EventArgs> IAccount.IsOnlineChanged
        {
            add => IsOnlineChanged += value;
            remove => IsOnlineChanged -= value;
        }

        event EventHandler<EventArgs> IAccount.ServerBusyChanged
        {
            add => ServerBusyChanged += value;
            remove => ServerBusyChanged -= value;
        }

        NetworkStatus IAccount.NetworkStatus => NetworkStatus;

        OperationStatus IAccount.OperationStatus => OperationStatus;

        NetworkFailureReason IAccount.LastNetworkFailureReason => LastNetworkFailureReason;

        event EventHandler<AuthenticationErrorEventArgs> IAccount.AuthenticationError
        {
            add => AuthenticationError += value;
            remove => AuthenticationError -= value;
        }

        event EventHandler<CertificateValidationErrorEventArgs> IAccount.CertificateValidationError
        {
            add => CertificateValidationError += value;
            remove => CertificateValidationError -= value;
        }

        OfflineReason IAccount.OfflineReason => OfflineReason;

        ServerProviderType IAccount.ServerProviderType => ServerProviderType;
        
        ServerBusy IAccount.ServerBusy => ServerBusy;

        IAccountRemoteItemIdMapProvider IAccount.RemoteItemIdMapProvider => RemoteItemIdMapProvider;
    }
}

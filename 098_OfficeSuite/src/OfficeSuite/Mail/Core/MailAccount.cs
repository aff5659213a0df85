using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.EventArguments;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Accounts;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage;
using ColumnValue = OfficeSuite.Organizer.Data.ColumnValue<OfficeSuite.Mail.Storage.Entities.FolderColumn>;
using DataItem = OfficeSuite.Organizer.Common.Interfaces.IFolder;
using ExecutionPriority = OfficeSuite.Organizer.Core.Enums.ExecutionPriority;
using OfflineReason = OfficeSuite.Organizer.Core.Enums.OfflineReason;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// A mail account: its store, its inbound spooler (IMAP, POP3, Exchange, or the local one) and its outbound spooler,
    /// which run while the account is online. Its settings come from the account's settings store; storage changes of
    /// its folders are raised as events once the store's write lock is released.
    /// </summary>
    internal class MailAccount : AccountBase, IMailAccount
    {
        protected readonly IInboundSpooler inboundSpooler;
        protected readonly IOutboundSpooler outboundSpooler;
        private readonly IDatabaseCleaner databaseCleaner;
        private readonly Interfaces.IMailFolderStructure folderStructure;
        private readonly IRemoteService commandsService;
        private readonly IMailAccountIndexDbContext mailAccountIndexDbContext;
        private readonly IMailAccountIndexer mailAccountIndexer;
        private readonly IMigrationResultHandler migrationResultHandler;
        private readonly IMailSynchronizator synchronizator;
        private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly IMailMessagePartDownloader mailMessagePartDownloader;
        private readonly IDisposable activitySubscription;
        private readonly IAccountCredentials accountCredentials;
        private readonly IAccessToken accessToken;
        private bool isSynchronizing;

        public MailAccount(
            Account account,
            IDatabaseCleaner databaseCleaner,
            IMailMessageLoader mailMessageLoader,
            IAccountSettingsService accountSettingsService,
            ILogger logger,
            IInboundSpooler inboundSpooler,
            IOutboundSpooler outboundSpooler,
            IMailAccountSettings mailAccountSettings,
            IDispatcher uiDispatcher,
            IFolderDataService folderDataService,
            Interfaces.IMailFolderStructure folderStructure,
            IMailMessageDataService mailMessageDataService,
            IRemoteService commandsService,
            ISearchService searchService,
            IMailAddressDataService mailAddressDataService,
            IMessagePartDataService messagePartDataService,
            IObservable<ActivityInfo> activityObservable,
            IMailAccountIndexDbContext mailAccountIndexDbContext,
            IAccountCredentials accountCredentials,
            ICertificatesSettingsHelper certificatesSettingsHelper,
            IMailAccountIndexer mailAccountIndexer,
            Organizer.Core.Threading.IThreadPoolDispatcher flagChangeDispatcher,
            Organizer.Core.Interfaces.IEventsBuffer eventsBuffer,
            IGlobalSettings globalSettings,
            IMigrationResultHandler migrationResultHandler,
            IMailMetadataService mailMetadataService,
            IMailSynchronizator synchronizator,
            IMailMessagePartDownloader mailMessagePartDownloader,
            IMailMessageThreadProcessor mailMessageThreadProcessor,
            IMailMessageThreadService mailMessageThreadService,
            ITranslationDataService translationDataService,
            IMailAccountPartContentDbContext mailAccountPartContentDbContext,
            IMailAccountDbContext mailAccountDbContext,
            IAccessToken accessToken,
            IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
            : base(logger, uiDispatcher, globalSettings, account, accountSettingsService, eventsBuffer, remoteItemIdMapProvider)
        {
            this.Settings = mailAccountSettings;
            this.databaseCleaner = databaseCleaner;
            this.inboundSpooler = inboundSpooler;
            this.outboundSpooler = outboundSpooler;
            this.folderStructure = folderStructure;
            this.commandsService = commandsService;
            this.mailAccountIndexDbContext = mailAccountIndexDbContext;
            this.mailAccountIndexer = mailAccountIndexer;
            this.migrationResultHandler = migrationResultHandler;
            this.synchronizator = synchronizator;
            this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
            this.mailAccountDbContext = mailAccountDbContext;
            this.mailMessagePartDownloader = mailMessagePartDownloader;
            this.accountCredentials = accountCredentials;
            this.accessToken = accessToken;
            CertificatesSettingsHelper = certificatesSettingsHelper;
            MailMessageLoader = mailMessageLoader;
            Folders = folderDataService;
            MailMessages = mailMessageDataService;
            Search = searchService;
            MailAddresses = mailAddressDataService;
            MessageParts = messagePartDataService;
            Metadata = mailMetadataService;
            Translations = translationDataService;
            MailMessageThreadService = mailMessageThreadService;
            mailMessageThreadProcessor.ThreadsMerged += (sender, e) => ThreadsMerged?.Invoke(this, e);
            mailMessageThreadProcessor.MailThreadMessageDeleted += (sender, e) => ThreadMessageDeleted?.Invoke(this, e);

            inboundSpooler.NetworkStatusChanged += Spooler_NetworkStatusChanged;
            inboundSpooler.OperationStatusChanged += Spooler_OperationStatusChanged;
            inboundSpooler.AuthenticationError += Spooler_AuthenticationError;
            inboundSpooler.FolderSynchronizationCompleted += Spooler_FolderSynchronizationCompleted;
            inboundSpooler.Error += Spooler_Error;
            foreach (var spooler in CertificateCheckingSpoolers)
                spooler.CertificateValidationError += Spooler_CertificateValidationError;

            // Storage changes go into the events buffer and are raised once the write that made them releases its lock.
            mailAccountDbContext.Folders.AddedItemIds += FolderRepository_AddedItems;
            mailAccountDbContext.Folders.ModifiedItemIds += Folders_ModifiedItemIds;
            mailAccountDbContext.Folders.RemovedItems += FolderRepository_RemovedItems;
            mailAccountDbContext.MailMessageSummaries.AddedItemIds += MailMessageSummaries_AddedItemIds;
            mailAccountDbContext.MailMessageSummaries.ModifiedItemIds += MailMessageSummaries_ModifiedItemIds;
            mailAccountDbContext.MailMessageSummaries.RemovedItems += MailMessageSummaries_RemovedItems;
            mailAccountDbContext.WriteLockReleased += MailAccountDbContext_WriteLockReleased;
            mailAccountIndexer.MessageIdsIndexed += MailAccountIndexer_MessageIdsIndexed;

            activitySubscription = activityObservable?.Subscribe(OnActivityEvent);
        }

        public override ProtocolType ProtocolType => ProtocolType.None;

        public AccountType AccountType => AccountType.Mail;

        public string Name => DisplayName;

        public override string DisplayName
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.DisplayName);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.DisplayName, value);
        }

        public string MailAddress => accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAddress);

        public IMailAccountSettings Settings { get; }

        public MailAccountType MailAccountType => accountSettingsService.GetValue(MailAccountSettingsDefinitions.MailAccountType);

        public IMailMessageLoader MailMessageLoader { get; }

        public IMailMetadataService Metadata { get; }

        public ITranslationDataService Translations { get; }

        public IFolderDataService Folders { get; }

        IFolderDataService<IFolder> IAccount.Folders => Folders;

        public IMailMessageDataService MailMessages { get; }

        public ISearchService Search { get; }

        IItemSearchService IAccount.Search => Search as IItemSearchService;

        public IMailAddressDataService MailAddresses { get; }

        public IMessagePartDataService MessageParts { get; }

        public Task DownloadMessagePartContentAsync(ulong messagePartId, ExecutionPriority executionPriority) =>
            mailMessagePartDownloader.DownloadMessagePartContentAsync(messagePartId, executionPriority);

        public bool IsOauth => !string.IsNullOrEmpty(accountSettingsService.GetValue<string>(AccountSettingsDefinitions.RefreshToken));

        public string OutgoingServerAddress
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.OutgoingServerAddress);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, value);
        }

        public int OutgoingServerPort
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.OutgoingServerPort);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, value);
        }

        public MailSecureSocketOptions OutgoingSecureConnection
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, value);
        }

        public bool OutgoingRequiresAuthentication
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication, value);
        }

        public string IncomingServerAddress
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.IncomingServerAddress);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, value);
        }

        public int IncomingServerPort
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.IncomingServerPort);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerPort, value);
        }

        public MailSecureSocketOptions IncomingSecureConnection
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.IncomingSecureConnection);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, value);
        }

        public bool IncomingRequiresAuthentication
        {
            get => accountSettingsService.GetValue(MailAccountSettingsDefinitions.IncomingRequiresAuthentication);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingRequiresAuthentication, value);
        }

        // Each credential is saved with the other half of its pair as it stands.
        public string IncomingUsername
        {
            get => accountCredentials.IncomingUsername;
            set => accountCredentials.SaveIncomingCredentials(value, accountCredentials.IncomingPassword);
        }

        public string IncomingPassword
        {
            get => accountCredentials.IncomingPassword;
            set => accountCredentials.SaveIncomingCredentials(accountCredentials.IncomingUsername, value);
        }

        public string OutgoingUsername
        {
            get => accountCredentials.OutgoingUsername;
            set => accountCredentials.SaveOutgoingCredentials(value, accountCredentials.OutgoingPassword);
        }

        public string OutgoingPassword
        {
            get => accountCredentials.OutgoingPassword;
            set => accountCredentials.SaveOutgoingCredentials(accountCredentials.OutgoingUsername, value);
        }

        public ICertificatesSettingsHelper CertificatesSettingsHelper { get; }

        public Task<string> GetOAuthAccessTokenAsync(CancellationToken cancellationToken) => accessToken.GetValueAsync(cancellationToken);

        /// <summary>
        /// The tokens go to the account's settings, which its access token source reads.
        /// </summary>
        public void UpdateOAuthCredentials(string username, OfficeSuite.OAuth2.OAuthResult oAuthResult)
        {
            accountSettingsService.SetValue(AccountSettingsDefinitions.AccessToken, oAuthResult.Token);
            accountSettingsService.SetValue(AccountSettingsDefinitions.RefreshToken, oAuthResult.RefreshToken);
            accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpires, DateTime.UtcNow.AddSeconds(oAuthResult.ExpiresIn));
            accountSettingsService.SetValue(AccountSettingsDefinitions.TokenExpiresInSeconds, oAuthResult.ExpiresIn);
        }

        public DateTime? LastSyncDateUtc => accountSettingsService.GetValue(MailAccountSettingsDefinitions.LastSyncDateTimeUTC);

        public bool LocalServicesRunning { get; private set; }

        public bool IsSynchronizing
        {
            get => isSynchronizing;
            private set
            {
                isSynchronizing = value;
                IsSynchronizingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> IsSynchronizingChanged;
        public event EventHandler<FolderCreated<IFolder>> FolderCreated;
        public event EventHandler<FoldersDeleted<IFolder>> FoldersDeleted;
        public event EventHandler<FolderUpdated<IFolder>> FolderUpdated;
        public event EventHandler<Messages.MailFolderSynchronizationCompleted> FolderSynchronizationCompleted;
        public event EventHandler<Messages.AccountUnseenMessagesCreatedEventArgs> UnseenMessagesCreated;
        public event EventHandler<Messages.MailMessagesCreated> MailMessagesCreated;
        public event EventHandler<MailMessagesModifications> MailMessagesUpdated;
        public event EventHandler<Messages.MailMessagesDeleted> MailMessagesDeleted;
        public event EventHandler<Messages.MailMessagesIndexed> MailMessagesIndexed;
        public event EventHandler<Messages.MailMessagesRebuilt> MailMessagesRebuilt;
        public event EventHandler<Storage.Events.ThreadsMergedEventArgs> ThreadsMerged;
        public event EventHandler<Services.ThreadMessagesDeletedEventArgs> ThreadMessageDeleted;

        public IMailMessageThreadService MailMessageThreadService { get; }
        public event EventHandler<ActivityInfo> ActivityEvent;

        public IEnumerable<Storage.Entities.MailAddress> SearchMailAddresses(string searchText) =>
            mailAccountDbContext.MailAddresses.Search(searchText);

        public async Task<IEnumerable<Storage.Entities.MailAddress>> FindMailAddressesRemoteAsync(string searchText, CancellationToken cancellationToken) =>
            await commandsService.SearchMailAddressesAsync(searchText, ExecutionPriority.HighUI, cancellationToken);

        public void EnsureLocalFolders() => folderStructure.EnsureLocalFolders();

        public void CleanDatabase()
        {
            databaseCleaner.CleanupMessageParts();
            databaseCleaner.CleanupTempFolder();
        }

        public Task DisconnectFromDatabaseAsync() =>
            Task.WhenAll(
                Task.Run(() => mailAccountDbContext.Dispose()),
                Task.Run(() => mailAccountIndexDbContext.Dispose()),
                Task.Run(() => mailAccountPartContentDbContext.Dispose()));

        public void ProcessMigrationResults(IEnumerable<MigrationResult> migrationResults) =>
            migrationResultHandler.Execute(migrationResults);

        public async Task StartLocalServicesAsync(CancellationToken cancellationToken)
        {
            if (!LocalServicesRunning)
            {
                await mailAccountIndexer.ActivateAsync();
                LocalServicesRunning = true;
            }
        }

        public async Task StopLocalServicesAsync(CancellationToken cancellationToken)
        {
            if (LocalServicesRunning)
            {
                await mailAccountIndexer.DeactivateAsync();
                LocalServicesRunning = false;
            }
        }

        /// <summary>
        /// Runs the account's synchronizator (outbox, queued commands, folder tree and folders) while the inbound spooler
        /// is online; a call while a synchronization runs returns at once.
        /// </summary>
        public async Task SynchronizeAsync(CancellationToken cancellationToken)
        {
            if (NetworkStatus != NetworkStatus.Online || IsSynchronizing)
                return;

            try
            {
                IsSynchronizing = true;
                await synchronizator.SynchronizeAsync(cancellationToken);
            }
            finally
            {
                IsSynchronizing = false;
            }
        }

        public Task ExecuteCommandsQueueAsync(ExecutionPriority executionPriority = ExecutionPriority.Foreground, CancellationToken cancellationToken = default) =>
            commandsService.ExecuteCommandsQueueAsync(executionPriority, cancellationToken);

        public Task SyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default) =>
            commandsService.SyncFolderClientToServerAsync(folderId, executionPriority, cancellationToken);

        public Task SyncDirtyFoldersClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default) =>
            commandsService.SyncDirtyFoldersClientToServerAsync(executionPriority, cancellationToken);

        public Task OpenFolder(ulong folderId) =>
            commandsService.OpenFolderAsync(folderId, CancellationToken.None);

        public Task OpenInbox() =>
            Folders.InboxFolder is { } inbox ? OpenFolder(inbox.Id) : Task.CompletedTask;

        public Task SendOutboxMessages() =>
            commandsService.SendOutboxMessagesAsync(CancellationToken.None);

        public Quota Quota { get; private set; }

        public Task DownloadMessageAsync(ulong folderId, ulong messageId, string filePath, CancellationToken cancellationToken) =>
            commandsService.DownloadMessageAsync(folderId, messageId, filePath, cancellationToken);

        public async Task ModifyFlags(IEnumerable<IMailMessageSummaryLight> messages, MailMessageFlags flags, Organizer.Common.Enums.FlagOperation operation)
        {
            var messageIds = messages.Select(m => m.Id).ToList();
            if (operation == Organizer.Common.Enums.FlagOperation.Set)
            {
                MailMessages.SetFlags(messageIds, flags);
            }
            else
            {
                MailMessages.ClearFlags(messageIds, flags);
            }

            foreach (var folderId in messages.Select(m => m.FolderId).Distinct())
            {
                await SyncFolderClientToServerAsync(folderId, ExecutionPriority.HighUI);
            }
        }

        // The message only records that the invitation was answered; which answer is the calendar's to keep.
        public Task AcceptInvitation(IEnumerable<IMailMessageSummaryLight> messages, bool tentative) =>
            ModifyFlags(messages, MailMessageFlags.Answered, Organizer.Common.Enums.FlagOperation.Set);

        public Task DeclineInvitation(IEnumerable<IMailMessageSummaryLight> messages) =>
            ModifyFlags(messages, MailMessageFlags.Answered, Organizer.Common.Enums.FlagOperation.Set);

        public async Task UpdateQuota() =>
            Quota = await commandsService.GetQuota(ExecutionPriority.Background, CancellationToken.None);

        public Task SyncFolderTreeAsync() =>
            commandsService.SyncFolderTreeAsync(ExecutionPriority.Foreground, false, CancellationToken.None);

        protected override Task SyncFolderServerToClient(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken) =>
            commandsService.SyncFolderServerToClientAsync(folderId, executionPriority, cancellationToken);

        /// <summary>
        /// The inbound spooler starts before the outbound one, and stops after it.
        /// </summary>
        protected override async Task OnStartingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            await base.OnStartingRemoteServicesAsync(cancellationToken);
            await inboundSpooler.ActivateAsync(cancellationToken);
            await outboundSpooler.ActivateAsync(cancellationToken);
        }

        protected override async Task OnStoppingRemoteServicesAsync(CancellationToken cancellationToken)
        {
            await base.OnStoppingRemoteServicesAsync(cancellationToken);
            await outboundSpooler.DeactivateAsync(cancellationToken);
            await inboundSpooler.DeactivateAsync(cancellationToken);
        }

        /// <summary>
        /// Stamps the activity with this account and raises it on the main thread.
        /// </summary>
        protected virtual void OnActivityEvent(ActivityInfo activity)
        {
            activity.Account = Account;
            activity.MailAddress = MailAddress;
            DispatcherInvokeIfNecessary(() => ActivityEvent?.Invoke(this, activity));
        }

        protected virtual void OnFoldersAdded(IEnumerable<Folder> folders)
        {
        }

        protected virtual void OnFolderDeleted(IEnumerable<Folder> folders)
        {
        }

        protected virtual void OnFoldersModified(IEnumerable<Folder> folders, IReadOnlyDictionary<ulong, List<ColumnValue>> modifications)
        {
        }

        private void Spooler_NetworkStatusChanged(object sender, EventArgs e)
        {
            // The status is read on the spooler's thread, so the main thread applies the value seen when the event fired.
            var spoolerNetworkStatus = inboundSpooler.NetworkStatus;

            mainThreadDispatcher.InvokeAsync(() =>
            {
                if (!IsDisposed)
                    NetworkStatus = spoolerNetworkStatus;
            });
        }

        private void Spooler_OperationStatusChanged(object sender, EventArgs e)
        {
            var operationStatus = inboundSpooler.OperationStatus;

            mainThreadDispatcher.InvokeAsync(() =>
            {
                if (IsDisposed)
                    return;
                if (operationStatus != OperationStatus.ServerBusy)
                    ServerBusy = null;
                OperationStatus = operationStatus;
            });
        }

        /// <summary>
        /// A rejected sign-in takes the account offline until its credentials are updated, then tells the listeners.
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
        /// The spoolers that check the server's certificate (the IMAP and POP3 inbound ones, the outbound one), each once.
        /// </summary>
        private IEnumerable<Interfaces.IMailSpooler> CertificateCheckingSpoolers
            => new object[] { inboundSpooler, outboundSpooler }.OfType<Interfaces.IMailSpooler>().Distinct();

        /// <summary>
        /// A server certificate that a spooler does not trust is told as the account's, on the main thread.
        /// </summary>
        private void Spooler_CertificateValidationError(object sender, CertificateValidationErrorEventArgs e)
            => DispatcherInvokeIfNecessary(() => OnCertificateValidationError(e));

        /// <summary>
        /// The folder's unread messages are counted; those delivered after the previous sync are the new ones. After a
        /// previous sync they are also told as unseen messages created; those that a sync outside the account's full
        /// synchronisation found came while it idled online, and the folder's notice leaves them to that event.
        /// </summary>
        private void Spooler_FolderSynchronizationCompleted(object sender, SpoolerFolderSynchronizationCompleted e)
        {
            var unread = mailAccountDbContext.MailMessageSummaries.GetUnreadMessagesByFolderId(e.FolderId);
            var newMessages = unread.Where(m => e.OldSyncDate == null || m.UtcDeliveryDate > e.OldSyncDate).ToList();
            var inIdle = !IsSynchronizing && e.OldSyncDate != null;
            var newMessageIds = inIdle ? new List<ulong>() : newMessages.Select(m => m.Id).ToList();
            AddToEventsBuffer(new Messages.MailFolderSynchronizationCompleted(e.FolderId, e.OldSyncDate, unread.Count, newMessageIds));
            if (e.OldSyncDate != null && newMessages.Count > 0)
            {
                AddToEventsBuffer(new Messages.AccountUnseenMessagesCreatedEventArgs(Account, newMessages)
                {
                    DestinationFolderAttributes = mailAccountDbContext.Folders.Find(e.FolderId)?.FolderAttributes ?? MailFolderAttributes.None,
                    SyncDate = e.OldSyncDate,
                    InIdle = inIdle
                });
            }
        }

        private void MailAccountDbContext_WriteLockReleased(object sender, bool e) => ExecuteBufferedEvents();

        private void FolderRepository_AddedItems(object sender, DataItemIdsEventArgs e)
        {
            var folders = mailAccountDbContext.Folders.Find(e.Ids);
            OnFoldersAdded(folders);

            foreach (var newFolder in folders)
            {
                AddToEventsBuffer(new FolderCreated<DataItem> { Folder = newFolder });
            }
        }

        private void MailMessageSummaries_AddedItemIds(object sender, DataItemIdsEventArgs e)
        {
            AddToEventsBuffer(new Messages.MailMessagesCreated { Messages = mailAccountDbContext.MailMessageSummaries.Find(e.Ids) });
        }

        /// <summary>
        /// Messages that the indexer has taken into the search index are told on the main thread, so that a search list
        /// takes in those that now match.
        /// </summary>
        private void MailAccountIndexer_MessageIdsIndexed(object sender, Messages.MailMessageIdsIndexed e)
        {
            var messages = mailAccountDbContext.MailMessageSummaries.Find(e.MessageIds.ToList());
            DispatcherInvokeIfNecessary(() => MailMessagesIndexed?.Invoke(this, new Messages.MailMessagesIndexed { Messages = messages }));
        }

        private void MailMessageSummaries_ModifiedItemIds(object sender, DataItemsChangedEventArgs<MailMessageSummaryColumn> e)
        {
            var messages = mailAccountDbContext.MailMessageSummaries.Find(e.GroupValuesById.Keys.ToList());
            AddToEventsBuffer(new MailMessagesModifications(messages, e.GroupValuesById, e.GroupIdsByColumn));
        }

        private void MailMessageSummaries_RemovedItems(object sender, IReadOnlyList<MailMessageSummary> e)
        {
            AddToEventsBuffer(new Messages.MailMessagesDeleted { Messages = e });
        }

        private void FolderRepository_RemovedItems(object sender, IReadOnlyList<Folder> e)
        {
            AddToEventsBuffer(new FoldersDeleted<DataItem> { Folders = e });
            OnFolderDeleted(e);
        }

        private void Folders_ModifiedItemIds(object sender, DataItemsChangedEventArgs<FolderColumn> e)
        {
            List<Folder> folders = null;

            foreach (var item in e.GroupValuesById)
            {
                var folder = mailAccountDbContext.Folders.Find(item.Key);
                if (folder is null)
                {
                    continue;
                }

                folders ??= new List<Folder>(e.GroupValuesById.Count);
                folders.Add(folder);

                var updatedProperties = new HashSet<string>(item.Value.Select(c => mailAccountDbContext.Folders.GetColumnName(c.Column)));
                AddToEventsBuffer(new FolderUpdated<DataItem> { Folder = folder, UpdatedProperties = updatedProperties });
            }

            if (folders != null)
            {
                OnFoldersModified(folders, e.GroupValuesById);
            }
        }

        protected override void RaiseEvent(object currentEvent)
        {
            switch (currentEvent)
            {
                case FolderCreated<DataItem> c:
                    FolderCreated?.Invoke(this, c);
                    break;
                case FolderUpdated<DataItem> c:
                    FolderUpdated?.Invoke(this, c);
                    break;
                case FoldersDeleted<DataItem> c:
                    FoldersDeleted?.Invoke(this, c);
                    break;
                case Messages.MailMessagesCreated c:
                    MailMessagesCreated?.Invoke(this, c);
                    break;
                case MailMessagesModifications c:
                    MailMessagesUpdated?.Invoke(this, c);
                    break;
                case Messages.MailMessagesDeleted c:
                    MailMessagesDeleted?.Invoke(this, c);
                    break;
                case Messages.MailFolderSynchronizationCompleted c:
                    FolderSynchronizationCompleted?.Invoke(this, c);
                    break;
                case Messages.AccountUnseenMessagesCreatedEventArgs c:
                    UnseenMessagesCreated?.Invoke(this, c);
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed && disposing)
            {
                inboundSpooler.NetworkStatusChanged -= Spooler_NetworkStatusChanged;
                inboundSpooler.OperationStatusChanged -= Spooler_OperationStatusChanged;
                inboundSpooler.AuthenticationError -= Spooler_AuthenticationError;
                inboundSpooler.FolderSynchronizationCompleted -= Spooler_FolderSynchronizationCompleted;
                inboundSpooler.Error -= Spooler_Error;
                foreach (var spooler in CertificateCheckingSpoolers)
                    spooler.CertificateValidationError -= Spooler_CertificateValidationError;
                mailAccountDbContext.Folders.AddedItemIds -= FolderRepository_AddedItems;
                mailAccountDbContext.Folders.ModifiedItemIds -= Folders_ModifiedItemIds;
                mailAccountDbContext.Folders.RemovedItems -= FolderRepository_RemovedItems;
                mailAccountDbContext.MailMessageSummaries.AddedItemIds -= MailMessageSummaries_AddedItemIds;
                mailAccountDbContext.MailMessageSummaries.ModifiedItemIds -= MailMessageSummaries_ModifiedItemIds;
                mailAccountDbContext.MailMessageSummaries.RemovedItems -= MailMessageSummaries_RemovedItems;
                mailAccountDbContext.WriteLockReleased -= MailAccountDbContext_WriteLockReleased;
                mailAccountIndexer.MessageIdsIndexed -= MailAccountIndexer_MessageIdsIndexed;
                activitySubscription?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}

/*
 * Exchange flavour of the shared mail account: it forwards every dependency unchanged to the
 * MailAccount base and overrides only the folder-change hooks. Each override lets the base class
 * handle the change first. It then asks the inherited inbound spooler to rebuild its server
 * notification subscription when added or deleted folders include one with a RemoteId, or when any
 * modification touches FolderFlags. Added folders that already exist on the server are also pulled
 * down straight away.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Threading;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Exchange.Mail.Dispatching;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Exchange.Mail
{
    /// <summary>
    /// Primary constructor with no state of its own; every parameter goes straight to the base, so
    /// adding a dependency means changing both argument lists in the same order.
    /// </summary>
    internal class ExchangeMailAccount(
        Account account,
        IDatabaseCleaner databaseCleaner,
        IMailMessageLoader mailMessageLoader,
        IAccountSettingsService accountSettingsService,
        ILogger logger,
        IInboundSpooler mailTaskDispatcher,
        IOutboundSpooler outboundSpooler,
        IMailAccountSettings mailAccountSettings,
        IDispatcher uiDispatcher,
        IFolderDataService folderDataService,
        IMailFolderStructure folderStructure,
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
        IThreadPoolDispatcher flagChangeDispatcher,
        Organizer.Core.Interfaces.IEventsBuffer eventsBuffer,
        IGlobalSettings globalSettings,
        Organizer.Storage.IMigrationResultHandler migrationResultHandler,
        IMailMetadataService mailMetadataService,
        IMailSynchronizator synchronizator,
        IMailMessagePartDownloader mailMessagePartDownloader,
        IMailMessageThreadProcessor mailMessageThreadProcessor,
        IMailMessageThreadService mailMessageThreadService,
        ITranslationDataService translationDataService,
        IMailAccountPartContentDbContext mailAccountPartContentDbContext,
        IMailAccountDbContext mailAccountDbContext,
        IAccessToken accessToken,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider
    ) : MailAccount(account, databaseCleaner, mailMessageLoader, accountSettingsService, logger,
        mailTaskDispatcher, outboundSpooler, mailAccountSettings, uiDispatcher,
        folderDataService, folderStructure, mailMessageDataService,
        commandsService, searchService, mailAddressDataService, messagePartDataService,
        activityObservable, mailAccountIndexDbContext, accountCredentials, certificatesSettingsHelper,
        mailAccountIndexer, flagChangeDispatcher, eventsBuffer, globalSettings, migrationResultHandler,
        mailMetadataService, synchronizator, mailMessagePartDownloader,
        mailMessageThreadProcessor, mailMessageThreadService, translationDataService,
        mailAccountPartContentDbContext, mailAccountDbContext, accessToken, remoteItemIdMapProvider)
    {
        public override ProtocolType ProtocolType => ProtocolType.Exchange;

        protected override void OnFoldersAdded(IEnumerable<Folder> folders)
        {
            base.OnFoldersAdded(folders);

            // Folders without a RemoteId exist only locally, so they neither change what the
            // server is asked to notify about nor have anything to download.
            if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)!))
            {
                RequestSpoolerNotificationSubscriptionRefresh();

                // Lazy query over the same folders; each remote folder gets its own foreground
                // server-to-client sync with CancellationToken.None, so these syncs cannot be
                // cancelled from here.
                var folderIdsOnServer = folders.Where(f => !string.IsNullOrEmpty(f.RemoteId)!).Select(f => f.Id);
                foreach (var folderId in folderIdsOnServer)
                    SyncFolderServerToClient(folderId, ExecutionPriority.Foreground, CancellationToken.None);
            }
        }

        protected override void OnFolderDeleted(IEnumerable<Folder> folders)
        {
            base.OnFolderDeleted(folders);

            // Deleting only local folders leaves the subscription alone; deleting one or more
            // remote folders requests a single refresh for the whole batch.
            if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)!))
            {
                RequestSpoolerNotificationSubscriptionRefresh();
            }
        }

        protected override void OnFoldersModified(IEnumerable<Folder> folders, IReadOnlyDictionary<ulong, List<ColumnValue<FolderColumn>>> modifications)
        {
            base.OnFoldersModified(folders, modifications);

            // Only a FolderFlags change triggers a refresh: a dictionary whose lists hold just,
            // say, a name column change leaves the subscription alone, while one FolderFlags entry
            // anywhere requests exactly one refresh for the whole batch.
            if (modifications.Any(m => m.Value.Any(v => v.Column == FolderColumn.FolderFlags)))
                RequestSpoolerNotificationSubscriptionRefresh();
        }

        // The cast assumes the inherited inbound spooler implements IExchangeMailSpooler; any
        // other implementation makes it throw InvalidCastException.
        private void RequestSpoolerNotificationSubscriptionRefresh()
        {
            ((IExchangeMailSpooler)inboundSpooler).RequestNotificationSubscriptionRefresh();
        }
    }
}

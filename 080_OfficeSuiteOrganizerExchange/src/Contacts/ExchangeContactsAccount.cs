/*
 * Exchange contacts account that keeps the spooler's server push-notification subscription in step
 * with local folder changes. Each folder hook first runs the base behaviour. Then, when a change
 * involves a folder with a server id, it asks the spooler to subscribe again for streaming
 * notifications. Newly added server folders are also queued for an immediate server-to-client
 * sync. The constructor hands everything to the base account and keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Core.Credentials;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Services;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Exchange.Contacts;

internal class ExchangeContactsAccount : ContactsAccount
{
    /// <summary>
    /// Every dependency is passed unchanged and in the same order to the base constructor.
    /// </summary>
    public ExchangeContactsAccount(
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
        IContactsCommandsExecutor contactsCommandsExecutor,
        ISearchService searchService,
        IContactsAccountDbContext dbContext,
        IContactsAccountIndexDbContext indexDbContext,
        IObservable<SynchronizationCompletedEventArgs> synchronizationCompletedObservable,
        IContactsAccountSettings contactsAccountSettings,
        IContactsDeserializer contactsDeserializer,
        IContactsIndexer contactsIndexer,
        IEventsBuffer eventsBuffer,
        IAccountRemoteItemIdMapProvider remoteItemIdMapProvider)
        : base(logger, mainThreadDispatcher, settings, account, accountSettingsService, pollingService, spooler, contacts, groups, folderStructure, contactsFolderDataService, contactsObservable, groupsObservable, contactsEmailService, contactsAccountCredentials, authenticationProvider, emailContactService, contactsCommandsExecutor, searchService, dbContext, indexDbContext, synchronizationCompletedObservable, contactsAccountSettings, contactsDeserializer, contactsIndexer, eventsBuffer, remoteItemIdMapProvider)
    { }

    /// <summary>
    /// Fixed to Exchange for every instance of this account.
    /// </summary>
    public override ProtocolType ProtocolType => ProtocolType.Exchange;

    protected override void OnFoldersAdded(IEnumerable<Folder> folders)
    {
        // Base handling runs before the resubscribe and sync requests below.
        base.OnFoldersAdded(folders);
        // A folder without a RemoteId exists only locally, so the server has nothing to watch for
        // it; a batch of only local folders triggers nothing more. For example, adding one local
        // folder and one server folder refreshes the subscription once and syncs only the server
        // folder.
        if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)))
        {
            // One refresh covers the whole batch and is issued before any of the per-folder syncs.
            RequestSpoolerNotificationSubscriptionRefresh();

            foreach (var folder in folders.Where(f => !string.IsNullOrEmpty(f.RemoteId)))
            {
                // Each server folder gets a foreground-priority server-to-client sync, passed
                // CancellationToken.None so the caller has no way to cancel it.
                SyncFolderServerToClient(folder.Id, ExecutionPriority.Foreground, System.Threading.CancellationToken.None);
            }
        }
    }

    protected override void OnFolderDeleted(IEnumerable<Folder> folders)
    {
        base.OnFolderDeleted(folders);
        // Only deleting a folder that is known on the server changes what the subscription has to
        // cover.
        if (folders.Any(f => !string.IsNullOrEmpty(f.RemoteId)))
        {
            RequestSpoolerNotificationSubscriptionRefresh();
        }
    }

    protected override void OnFoldersModified(IEnumerable<Folder> folders, IReadOnlyDictionary<ulong, List<ColumnValue<FolderColumn>>> modifications)
    {
        base.OnFoldersModified(folders, modifications);
        // Resubscribes only when some modified folder had its RemoteId column set or changed, for
        // example when a local folder first gets a server id. A rename or any other column change
        // alone does not trigger it.
        if (modifications.Any(m => m.Value.Any(v => v.Column == FolderColumn.RemoteId)))
        {
            RequestSpoolerNotificationSubscriptionRefresh();
        }
    }

    /// <summary>
    /// Requires the account's spooler to be an ExchangeSpooler over
    /// ExchangeCommandExecutionContext; with any other spooler type this cast throws
    /// InvalidCastException.
    /// </summary>
    private void RequestSpoolerNotificationSubscriptionRefresh()
    {
        ((ExchangeSpooler<ExchangeCommandExecutionContext>)spooler).RequestNotificationSubscriptionRefresh();
    }
}

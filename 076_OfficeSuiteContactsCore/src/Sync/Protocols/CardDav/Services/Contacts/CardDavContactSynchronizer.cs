/*
 * Wraps the shared contact synchronization with recovery from a RequestForbiddenException raised
 * by the server. When the base run is rejected, a stateless connection test tells apart a server
 * that refuses this one contact from one that refuses the account. If the test passes, the contact
 * is deleted from local storage and its folder is flagged for server-to-client synchronization. If
 * the test is also forbidden, the original exception is rethrown to the caller. The data service
 * and database context are used only by this recovery path.
 */
namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services.Contacts;

using System.Runtime.ExceptionServices;
using QuareFen.Core.Contracts.Interfaces;
using ILogger = OfficeSuite.Framework.ILogger;
using Data;
using DataProviders;
using Framework;
using Interfaces;
using Organizer.Common.Enums;
using Organizer.Core.ServiceInterfaces;
using Organizer.Core.Sync.Enums;
using Organizer.Data;
using Protocols.Abstractions.Contacts;
using Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Protocols.Http.Exceptions;

/// <summary>
/// CardDav implementation of ContactSynchronizer.
/// </summary>
internal class CardDavContactSynchronizer : Sync.Services.Contacts.ContactSynchronizer
{
    private readonly IServerContactsDataService contactsDataService;
    private readonly IStatelessConnectionTester connectionTester;
    private readonly IContactsAccountDbContext dbContext;
    
    public CardDavContactSynchronizer(ILogger logger, IContactsProvider contactsProvider,
        IContactsFolderDataService folderDataService,
        INewContactSynchronizer newContactSynchronizer, IUpdatedContactSynchronizer updatedContactSynchronizer,
        IRemovedContactSynchronizer removedContactSynchronizer,
        IServerContactsDataService contactsDataService, IStatelessConnectionTester connectionTester,
        IContactsAccountDbContext dbContext)
        : base(logger, contactsProvider, folderDataService, newContactSynchronizer, updatedContactSynchronizer,
            removedContactSynchronizer)
    {
        this.contactsDataService = contactsDataService;
        this.connectionTester = connectionTester;
        this.dbContext = dbContext;
    }
    
    /// <summary>
    /// A successful base run returns at once; only a RequestForbiddenException leads to recovery,
    /// and any other exception from the base run passes straight through to the caller.
    /// </summary>
    protected override async Task SynchronizeInternal(Contact contact, SyncFlag syncFlag, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Declared outside the try so the first failure can be rethrown later, after the probe has
        // run, with its original stack trace.
        RequestForbiddenException forbiddenException;
        try
        {
            await base.SynchronizeInternal(contact, syncFlag, gracefulCancellationToken, shutdownCancellationToken);
            return;
        }
        catch (RequestForbiddenException exception)
        {
            // Go to fault recovery routine below.
            forbiddenException = exception;
        }
        
        try
        {
            logger.LogInfo($"{nameof(CardDavContactSynchronizer)}: RequestForbiddenException caught for contact {contact.ComponentIdentifier} with Remote ID {contact.RemoteId}. FolderId: {contact.FolderId} \n. With SyncFlag: {syncFlag}. Testing if the server does not allow the contact.");

            // Probes the server without touching the contact. If this throws
            // RequestForbiddenException, the account itself is refused; a cancellation or a
            // ConnectionInterruptedException from here propagates to the caller.
            await connectionTester.ConnectAsync(gracefulCancellationToken);
            
            logger.LogInfo($"{nameof(CardDavContactSynchronizer)}: Server connection is OK. Contact {contact.ComponentIdentifier} with Remote ID {contact.RemoteId}. FolderId: {contact.FolderId} will be deleted and its folder will be marked for resynchronization.");
            
            // Reached only when the probe succeeded, so the forbidden response is treated as
            // specific to this contact rather than to the account.
            RemoveContact(contact);
            MarkContactFolderForSynchronization(contact.FolderId);
        }
        catch (RequestForbiddenException)
        {
            logger.LogInfo($"{nameof(CardDavContactSynchronizer)} failed to authenticate. Rethrowing {nameof(RequestForbiddenException)} to spooler during synchronization of Contact {contact.ComponentIdentifier} with Remote ID {contact.RemoteId}. FolderId: {contact.FolderId}.");
            // Rethrows the exception from the base run, not the probe's, through
            // ExceptionDispatchInfo so its original stack trace is kept.
            ExceptionDispatchInfo.Capture(forbiddenException).Throw();
        }
        catch (Exception exception) when (exception is not OperationCanceledException and not ConnectionInterruptedException)
        {
            // Any other probe failure, but a cancellation or an interrupted connection, is logged
            // and swallowed, which leaves the contact and its folder unchanged.
            logger.LogError($"{nameof(CardDavContactSynchronizer)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for contact {contact.ComponentIdentifier} with syncFlag {syncFlag} with the following exception:", exception);
        }
    }

    private void RemoveContact(Contact contact)
    {
        contactsDataService.Delete(contact);
    }

    private void MarkContactFolderForSynchronization(ulong folderId)
    {
        // Find looks the folder up by key; an unknown folder id is skipped and no status is
        // changed.
        var dbFolder = dbContext.Folders.Find(folderId);
        if (dbFolder is not null)
        {
            // Update hands the changed status to the context; this method itself does not call a
            // save.
            dbFolder.SyncStatus = OfficeSuite.Storage.Enums.SyncStatus.SyncServerToClient;
            dbContext.Folders.Update(dbFolder);
        }
    }
}

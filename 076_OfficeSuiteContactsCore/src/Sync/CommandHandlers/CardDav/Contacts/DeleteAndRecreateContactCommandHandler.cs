/*
 * Replaces a contact on the CardDAV server by first sending it as Deleted and then creating it
 * again, then reconciles the local copy. Execute stops early only when the delete push returns
 * Failed. Otherwise it calls RetrySyncToServerCreate, which repeats the Create push up to five
 * times. After a successful create the contact is pulled back with merging. A Failed pull or a
 * Failed create removes the local contact through ContactsDataService. Other results of the create
 * or the pull leave the contact unchanged and unlogged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts.Base;
using OfficeSuite.Contacts.Core.Sync.Commands.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Tasks.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers.Base;
using OfficeSuite.Organizer.Core.Sync.Contracts;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.Interfaces;
using OfficeSuite.Organizer.Core.DataProviders;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Contacts.Core.Sync.Services.VCard.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces.CommonImplementations;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts;

internal class DeleteAndRecreateContactCommandHandler : ContactCommandHandler<DeleteAndRecreateContactCommand>
{
    public DeleteAndRecreateContactCommandHandler(
        IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
        IHttpRequestExecutor requestExecutor,
        ILogger logger,
        IAccountSettingsService accountSettingsService,
        IContactsAddressService addressService,
        IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
        IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObserver,
        IServerContactsDataService contactsDataService,
        IContactsProvider contactsProvider,
        IAccountEmailAddressService accountEmailAddressService,
        ICommandBus commandBus,
        IContactsAccountDbContext dbContext,
        IVCardToContactFactory vCardToContactFactory)
        : base(stateChangedObserver,
               requestExecutor,
               logger,
               accountSettingsService,
               addressService,
               contactsOperationSuccessfullyExecutedObserver,
               contactsSynchronizationCompletedObserver,
               contactsDataService,
               contactsProvider,
               accountEmailAddressService,
               commandBus,
               dbContext,
               vCardToContactFactory)
    {
    }

    /// <summary>
    /// The delete push, every create attempt and the pull all receive the same
    /// context.GracefulToken.
    /// </summary>
    public override async Task Execute(DeleteAndRecreateContactCommand command, CommandExecutionContext context)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        Contact contact;
        // A contact already gone from storage ends the command with a log entry and no server
        // traffic.
        if (!TryGetContact(command.ContactProtocolId, out contact))
        {
            Logger.Log("Can't delete and recreate a contact that no longer exists in the database.");
            return;
        }

        var deletedOnServerResult = await SyncToServer(contact, context.GracefulToken, SyncToServerOperationType.Deleted);
        // Only Failed returns here, keeping the contact for a later run; a Success or any other
        // state from the delete push still goes on to the create.
        if (deletedOnServerResult == SyncOperationState.Failed)
        {
            Logger.Log(LogType.Debug, $"DeleteAndRecreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync TO server as Deleted. Will try again later.");
            return;
        }

        // syncResult holds the result of the last create attempt, not the first, so one success
        // among the attempts is enough to reach the pull.
        var syncResult = await RetrySyncToServerCreate(contact, context.GracefulToken);
        if (syncResult == SyncOperationState.Success)
        {
            Logger.Log(LogType.Debug, $"DeleteAndRecreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} successfully synced TO server.");
            // Reached only after a create attempt succeeded; only a Failed pull deletes the
            // contact, and any other pull result keeps it.
            syncResult = await SyncFromServer(contact, context.GracefulToken, executeMerge: true);
            if (syncResult == SyncOperationState.Failed)
            {
                Logger.Log(LogType.Debug, $"DeleteAndRecreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} could not be synced FROM the server. Contact will be deleted.");
                ContactsDataService.Delete(contact);
            }
        }
        else if (syncResult == SyncOperationState.Failed)
        {
            Logger.Log(LogType.Debug, $"DeleteAndRecreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync TO server. Contact will be deleted.");
            // If we failed to delete and recreate this contact, it is assumed the contact isn't consistent (it could be in two servers doing delete and recreate at the same time), so we'll delete it and attempt a
            // one-way from server sync of that contact in order to keep it synchronized.
            ContactsDataService.Delete(contact);
        }
    }

    /// <summary>
    /// Calls SyncToServer with Create until it returns Success or five attempts have run, with no
    /// delay between attempts. Every non-Success result, not only Failed, triggers another attempt.
    /// Example: Failed, Failed, Success gives three attempts and returns Success; five non-Success
    /// results give five attempts and return the fifth one.
    /// </summary>
    private async Task<SyncOperationState> RetrySyncToServerCreate(Contact contact, CancellationToken token)
    {
        const int maxRetries = 5;

        var numRetries = 1;
        // This initial value is never returned, because the loop body always runs at least once
        // and overwrites it.
        var result = SyncOperationState.Failed;
        while (numRetries <= maxRetries)
        {
            Logger.Log(LogType.Debug,
                $"{nameof(DeleteAndRecreateContactCommandHandler)} SyncToServer: Attempt {numRetries}/{maxRetries}: Syncing contact {contact.UniqueIdentifier} TO server");
            result = await SyncToServer(contact, token, SyncToServerOperationType.Create);

            // Checking the count before incrementing makes the fifth attempt the last: with
            // numRetries at 5 the loop breaks instead of logging a retry that would not happen.
            if (numRetries == maxRetries || result == SyncOperationState.Success)
            {
                break;
            }

            numRetries++;
            Logger.Log(LogType.Warning, "Sync TO server was not successful. Retrying...");
        }

        return result;
    }
}

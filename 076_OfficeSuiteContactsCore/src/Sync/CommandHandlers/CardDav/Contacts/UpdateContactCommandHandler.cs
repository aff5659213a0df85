/*
 * Pushes local edits of a contact to the CardDAV server and then refreshes the local copy from the
 * server. Execute loads the contact by protocol id and calls SyncToServer with the Update
 * operation. After a successful push it pulls the contact with merging enabled; after a Failed
 * push it still pulls, but with executeMerge false. In both branches a Failed pull removes the
 * local contact through ContactsDataService. Any other push result is logged and leaves the
 * contact for a later run. Unlike the create handler, a failed push on its own never deletes the
 * contact.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Extensions;
using OfficeSuite.Contacts.Core.HttpModels;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts.Base;
using OfficeSuite.Contacts.Core.Sync.Commands.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Services.Transform;
using OfficeSuite.Contacts.Core.Sync.Services.VCard;
using OfficeSuite.Contacts.Core.Sync.Tasks.ServerToClient;
using OfficeSuite.Contacts.Storage.Adapters;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Dav.Domain.Common.Caching;
using OfficeSuite.Dav.Domain.Contacts.Constants;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers.Base;
using OfficeSuite.Organizer.Core.Sync.Contracts;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Extensions;
using OfficeSuite.Protocols.Http.Models.Buffers;
using OfficeSuite.Protocols.Http.Models.Response;
using OfficeSuite.Protocols.Http.Models.Validation;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.Interfaces;
using OfficeSuite.Organizer.Core.DataProviders;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces.CommonImplementations;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts;

/// <summary>
/// Handles UpdateContactCommand with no fields of its own; all services come from the
/// ContactCommandHandler base.
/// </summary>
internal class UpdateContactCommandHandler : ContactCommandHandler<UpdateContactCommand>
{
    /// <summary>
    /// Forwards each dependency to the base constructor in declaration order, including the bus
    /// passed as commandsBus.
    /// </summary>
    public UpdateContactCommandHandler(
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
        ICommandBus commandsBus,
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
               commandsBus,
               dbContext,
               vCardToContactFactory)
    {
    }

    public override async Task Execute(UpdateContactCommand command, CommandExecutionContext context)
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
        // Missing contacts are skipped with a log entry rather than failing the command.
        if (!TryGetContact(command.ContactProtocolId, out contact))
        {
            Logger.Log("Can't update a contact that no longer exists in the database.");
            return;
        }

        var syncToResult = await SyncToServer(contact, context.GracefulToken, SyncToServerOperationType.Update);
        // Throws on a requested cancellation before either pull starts, so a cancelled run never
        // deletes the contact.
        context.GracefulToken.ThrowIfCancellationRequested();
        if (syncToResult == SyncOperationState.Success)
        {
            Logger.Log(LogType.Debug,
                $"UpdateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} successfully synced TO server.");
            // Pulls with executeMerge true, as the create handler does after its own successful
            // push.
            var syncFromResult = await SyncFromServer(contact, context.GracefulToken, executeMerge: true);
            // Only Success and Failed are handled; any other pull result falls through and keeps
            // the contact unchanged without a log entry.
            switch (syncFromResult)
            {
                case SyncOperationState.Success:
                    Logger.Log(LogType.Debug,
                        $"UpdateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} successfully synced FROM server.");
                    break;
                case SyncOperationState.Failed:
                    Logger.Log(LogType.Debug, $"UpdateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync FROM server. Contact will be deleted.");
                    // If we fail to sync this contact from the server, it is assumed the contact isn't consistent, so we'll delete it and attempt a single
                    // one-way from server sync of that contact in order to keep it synchronized.
                    ContactsDataService.Delete(contact);
                    break;
            }
        }
        else if (syncToResult == SyncOperationState.Failed)
        {
            Logger.Log(LogType.Debug, $"UpdateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync TO server.");
            // After a failed push the contact is still pulled, here with executeMerge false, so it
            // gets one more check against the server before any removal; only a Failed pull
            // deletes it.
            var syncFromResult = await SyncFromServer(contact, context.GracefulToken, executeMerge: false);
            if (syncFromResult == SyncOperationState.Failed)
            {
                Logger.Log(LogType.Debug, $"UpdateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync FROM server. Contact will be deleted.");
                // If we fail to sync this contact from the server, it is assumed the contact isn't consistent, so we'll delete it and attempt a single
                // one-way from server sync of that contact in order to keep it synchronized.
                ContactsDataService.Delete(contact);
            }
        }
        else
        {
            // Any push result besides Success and Failed reaches here; no pull runs and the
            // contact is kept so the command can be repeated.
            Logger.Log($"UpdateContactCommandHandler: Failed to Update contact {contact.UniqueIdentifier} due to timeout. Will try again later.");
        }
    }
}

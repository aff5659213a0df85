/*
 * Pushes a locally created contact to the CardDAV server and then reconciles the local copy with
 * what the server holds. Execute loads the contact by its protocol id and calls the inherited
 * SyncToServer with the Create operation. On success it pulls the contact back through
 * SyncFromServer with merging enabled. A Failed result at either step removes the local contact
 * through ContactsDataService. Any other result from the push is logged and leaves the contact in
 * place so a later run can try again. All server and storage work goes through the
 * ContactCommandHandler base class.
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
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers.Base;
using OfficeSuite.Organizer.Core.Sync.Contracts;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Filtering;
using OfficeSuite.Organizer.Data.Extensions;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Extensions;
using OfficeSuite.Protocols.Http.Models.Buffers;
using OfficeSuite.Protocols.Http.Models.Response;
using OfficeSuite.Protocols.Http.Models.Validation;
using OfficeSuite.Storage.Common;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Queries;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.Interfaces;
using OfficeSuite.Organizer.Core.DataProviders;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Core.ServiceInterfaces.CommonImplementations;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts;

/// <summary>
/// Handles CreateContactCommand; it declares no fields of its own, so every collaborator it uses
/// comes from the base class.
/// </summary>
internal class CreateContactCommandHandler : ContactCommandHandler<CreateContactCommand>
{
    /// <summary>
    /// Passes each dependency straight to the base constructor in the same order; nothing is stored
    /// here.
    /// </summary>
    public CreateContactCommandHandler(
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

    public override async Task Execute(CreateContactCommand command, CommandExecutionContext context)
    {
        // Null arguments throw ArgumentNullException before any lookup or server call happens.
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        Contact contact;
        // A missing contact is not treated as an error: the command is dropped after a log entry,
        // because there is nothing left to push.
        if (!TryGetContact(command.ContactProtocolId, out contact))
        {
            Logger.Log("Can't create a contact that no longer exists in the database.");
            return;
        }

        // GracefulToken is handed to the push, so the same token governs the server call.
        var syncResult = await SyncToServer(contact, context.GracefulToken, SyncToServerOperationType.Create);
        // Checked before any result is acted on, so a cancelled run throws here instead of pulling
        // from the server or deleting the contact.
        context.GracefulToken.ThrowIfCancellationRequested();
        if (syncResult == SyncOperationState.Success)
        {
            Logger.Log(LogType.Debug,
                        $"CreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} successfully synced TO server.");
            // The pull runs only after a successful push and reuses syncResult; only a Failed pull
            // triggers the delete below, and any other pull result keeps the contact as merged.
            syncResult = await SyncFromServer(contact, context.GracefulToken, executeMerge: true);
            if (syncResult == SyncOperationState.Failed)
            {
                Logger.Log(LogType.Debug, $"CreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} could not be synced FROM the server. Contact will be deleted.");
                ContactsDataService.Delete(contact);
            }
        }
        else if (syncResult == SyncOperationState.Failed)
        {
            Logger.Log(LogType.Debug, $"CreateContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync TO server. Contact will be deleted.");
            // If we fail to sync this contact to the server, it is assumed the contact isn't consistent, so we'll delete it and attempt a single
            // one-way from server sync of that contact in order to keep it synchronized.
            ContactsDataService.Delete(contact);
        }
        else
        {
            // Any state other than Success or Failed lands here, which the message reports as a
            // timeout; the contact is kept untouched so the command can be run again later.
            Logger.Log($"CreateContactCommandHandler: Failed to create contact {contact.UniqueIdentifier} due to timeout. Will try again later.");
        }
    }
}

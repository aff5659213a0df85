/*
 * Pushes a local deletion of a contact to the CardDAV server and then removes the contact from
 * local storage. Execute loads the contact by protocol id and acts only when its SyncFlag carries
 * Deleted; otherwise it returns without a server call or a log entry. Both a Success and a Failed
 * push remove the local contact through ContactsDataService, so this handler does not retry a
 * failed server delete. Any other push result leaves the contact and its Deleted flag in place for
 * a later run.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts.Base;
using OfficeSuite.Contacts.Core.Sync.Commands.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Services.VCard;
using OfficeSuite.Contacts.Core.Sync.Tasks.ServerToClient;
using OfficeSuite.Contacts.Storage.Adapters;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Dav.Domain.Common.Caching;
using OfficeSuite.Dav.Domain.Contacts.Constants;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers.Base;
using OfficeSuite.Organizer.Core.Sync.Contracts;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Filtering;
using OfficeSuite.Organizer.Data.Logging;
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

internal class DeleteContactCommandHandler : ContactCommandHandler<DeleteContactCommand>
{
    /// <summary>
    /// Forwards every dependency unchanged to ContactCommandHandler; no state is kept here.
    /// </summary>
    public DeleteContactCommandHandler(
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

    public override async Task Execute(DeleteContactCommand command, CommandExecutionContext context)
    {
        // Null arguments throw ArgumentNullException before the contact is looked up.
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        Contact contact;
        // A contact that is already gone from storage needs no server delete, so the command ends
        // with a log entry.
        if (!TryGetContact(command.ContactProtocolId, out contact))
        {
            Logger.Log("Can't delete a contact that no longer exists in the database.");
            return;
        }

        // HasFlag is true whenever all bits of Deleted are set, so other flags set alongside it do
        // not prevent the delete.
        if (contact.SyncFlag.HasFlag(SyncFlag.Deleted))
        {
            // The local row must still exist here because SyncToServer receives the stored entity;
            // it is removed only after the push returns.
            var syncResult = await SyncToServer(contact, context.GracefulToken, SyncToServerOperationType.Deleted);
            if (syncResult == SyncOperationState.Success)
            {
                Logger.Log(LogType.Debug, $"DeleteContactCommandHandler.Execute: contact {contact.UniqueIdentifier} successfully synced TO server as Deleted.");
                ContactsDataService.Delete(contact);
            }
            else if (syncResult == SyncOperationState.Failed)
            {
                Logger.Log(LogType.Debug, $"DeleteContactCommandHandler.Execute: contact {contact.UniqueIdentifier} failed to sync TO server as Deleted.");
                // Local removal happens even when the server delete failed, so the contact is gone
                // locally whatever state the server is in.
                ContactsDataService.Delete(contact);
            }
        }
    }
}

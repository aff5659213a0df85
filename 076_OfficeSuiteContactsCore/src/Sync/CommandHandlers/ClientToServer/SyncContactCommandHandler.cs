using System;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common.VCard;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Extensions;
using OfficeSuite.Contacts.Core.HttpModels;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base;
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
using OfficeSuite.Dav.Domain.Directories;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers.Base;
using OfficeSuite.Organizer.Core.Sync.Contracts;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Data.Extensions;
using OfficeSuite.Organizer.Data.Filtering;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Protocols.Http.Extensions;
using OfficeSuite.Protocols.Http.Models.Buffers;
using OfficeSuite.Protocols.Http.Models.Response;
using OfficeSuite.Protocols.Http.Models.Validation;
using OfficeSuite.Storage.Common;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Queries;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient.Interfaces;
using OfficeSuite.Organizer.Core.DataProviders;
using OfficeSuite.Organizer.Core.ServiceInterfaces.CommonImplementations;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.ClientToServer;

/// <summary>
/// Routes one pushed contact change to the matching create, update or delete command, and recovers
/// locally when the server answers with a forbidden response.
/// </summary>
internal class SyncContactCommandHandler : CardDavCommandHandler<SyncContactCommand>
{
    private readonly IStatelessConnectionTester connectionTester;

    public SyncContactCommandHandler(
        IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
        IHttpRequestExecutor requestExecutor,
        ILogger logger,
        IContactsAddressService addressService,
        IAccountSettingsService accountSettingsService,
        IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
        ICommandBus commandBus,
        IServerContactsDataService contactsDataService,
        IContactsProvider contactsProvider,
        IContactsAccountDbContext dbContext,
        IStatelessConnectionTester connectionTester)
        : base(stateChangedObserver,
               requestExecutor,
               logger,
               addressService,
               accountSettingsService,
               contactsOperationSuccessfullyExecutedObserver,
               contactsDataService,
               contactsProvider,
               commandBus,
               dbContext)
    {
        this.connectionTester = connectionTester;
    }

    public override async Task Execute(SyncContactCommand command, CommandExecutionContext context)
    {
        if (command == null)
        {
            throw new ArgumentNullException(nameof(command));
        }

        if (context == null)
        {
            throw new ArgumentNullException(nameof(context));
        }

        try
        {
            // Deleted is checked first, so a contact flagged both Created and Deleted is only
            // deleted and never created on the server.
            if (command.SyncFlag.HasFlag(SyncFlag.Deleted))
            {
                await CommandBus.Execute<DeleteContactCommand, CommandExecutionContext>(
                    new DeleteContactCommand(command.ContactProtocolId),
                    context);
            }
            else if (command.SyncFlag.HasFlag(SyncFlag.Created))
            {
                await CommandBus.Execute<CreateContactCommand, CommandExecutionContext>(
                    new CreateContactCommand(command.ContactProtocolId),
                    context);
            }
            else if (command.SyncFlag.HasFlag(SyncFlag.Updated))
            {
                await CommandBus.Execute<UpdateContactCommand, CommandExecutionContext>(
                    new UpdateContactCommand(command.ContactProtocolId),
                    context);
            }
            else
            {
                // A flag with none of Deleted, Created or Updated set is rejected rather than
                // silently skipped.
                throw new InvalidOperationException($"Unsupported sync flag: {command.SyncFlag}");
            }
        }
        catch (RequestForbiddenException)
        {
            // The contact may already be gone locally, for example removed by the inner handler,
            // and then there is nothing to recover.
            var contact = ContactsProvider.GetByUniqueIdentifier(command.ContactProtocolId);
            if (contact != null)
            {
                try
                {
                    // Connectivity is confirmed before anything is removed, so a dropped
                    // connection surfacing as a forbidden response does not cost the local
                    // contact.
                    await connectionTester.ConnectAsync(context.GracefulToken);
                    // There are cases in which we have an invalid URL in the VCARD URL, this usually occurs after we
                    // transfer the account. Under these circumstances every push sync command will receive a 403 forbidden,
                    // because every try to update the contact has an URL that leads to a path in the old server, which
                    // leads to the ownCloud server, rather than the nextcloud one. Under normal circumstances what ownCloud/nextcloud
                    // server does with a 403 forbidden is to remove the contact from the db (ContactsDBDeleteHandler) which results in
                    // a server not found exception being obtained after every sync cycle, which triggers a full resync. Since
                    // a 403 forbidden can also be obtained due to an HTTP request to the owncloud server when attempting to delete or
                    // update another server from us, we remove the contact from the DB and ensure it becomes queued for a one-way from
                    // server sync, so that it can't cause a full resync.
                    RemoveContact(contact);
                    // The folder is marked only after the contact is removed, so the next download
                    // of that folder brings the contact back from the server.
                    MarkContactFolderForSynchronization(contact.FolderId);
                }
                catch (ConnectionInterruptedException)
                {
                    //Local device no longer has internet access, removing the contact in this case can trigger issues.
                }
                catch (Exception ex)
                {
                    // A failed recovery is only logged, so the original forbidden exception below
                    // is still the one rethrown.
                    Logger.Log($"{nameof(SyncContactCommandHandler)} failed with {nameof(RequestForbiddenException)}, however fault recovery failed too for contact {command.ContactProtocolId} with syncFlag {command.SyncFlag} with the following exception:");
                    Logger.LogException(ex);
                }
            }

            //we still want to retry a bunch of times until we throw this to our consumer.
            throw;
        }
    }

    private void RemoveContact(Contact contact)
    {
        ContactsDataService.Delete(contact);
    }

    /// <summary>
    /// A folder id that is no longer found is ignored; only an existing folder gets the
    /// PendingManualMerge status.
    /// </summary>
    private void MarkContactFolderForSynchronization(ulong folderId)
    {
        var folder = DbContext.Folders.Find(folderId);
        if (folder != null)
        {
            folder.SyncStatus = SyncStatus.PendingManualMerge;
            // Update takes a collection, so the single folder is wrapped in a one-element array.
            DbContext.Folders.Update(new[] { folder });
        }
    }
}

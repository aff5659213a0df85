/*
 * Pulls one contacts folder from a CardDAV server into the local database. Execute builds the base
 * URI from account settings and passes the graceful cancellation token to SyncContacts.
 * SyncContacts fetches the URI and ETag of every entry under the folder and deletes local contacts
 * the server no longer lists. It then requests vCard data, in batches of up to 100, for contacts
 * that are new or whose ETag differs from the stored version identifier. Each parsed vCard is
 * inserted or merged into the existing row and raises a completion event. The folder is marked
 * successful only if no exception escaped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Helpers;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base;
using OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.PropFind;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Exceptions;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Organizer.Core.Sync;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.ServerToClient
{
    internal class SyncContactsServerToClientCommandHandler
        : CardDavCommandHandler<SyncContactsServerToClientCommand>
    {
        /// <summary>
        /// Builds a contact entity from a parsed vCard plus the server's ETag, URI and the local
        /// folder id.
        /// </summary>
        private readonly IVCardToContactFactory vCardToContactFactory;

        public SyncContactsServerToClientCommandHandler(
            IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            ILogger logger,
            IAccountSettingsService accountSettingsService,
            IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
            IObserver<ContactsSynchronizationCompletedEventArgs> contactsSynchronizationCompletedObserver,
            IContactsAddressService addressService,
            ICommandBus commandBus,
            IServerContactsDataService contactsDataService,
            IContactsProvider contactsProvider,
            IContactsAccountDbContext dbContext,
            IVCardToContactFactory vCardToContactFactory)
            : base(
                stateChangedObserver,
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
            this.ContactsSynchronizationCompleted = contactsSynchronizationCompletedObserver;
            this.vCardToContactFactory = vCardToContactFactory;
        }

        /// <summary>
        /// Receives one event for each contact written locally during the download.
        /// </summary>
        protected IObserver<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted { get; }

        private async Task SyncContacts(SyncContactsServerToClientCommand command, Uri baseUri, CancellationToken cancellationToken)
        {
            // Find returns null for an unknown folder id. The null-conditional check below then
            // skips the whole sync, and it also skips folders whose ParentFolderId is null.
            var contactsFolder = this.DbContext.Folders.Find(command.FolderId);

            if (contactsFolder?.ParentFolderId != null)
            {
                this.Logger.Log(
                    LogType.Info,
                    $"Synchronizing contacts in folder {contactsFolder.Name} " +
                    $"with Id {contactsFolder.Id} and RemoteId {contactsFolder.RemoteId}. Request base uri: {baseUri}");

                // RemoteId is resolved against the base using Uri rules. An absolute path replaces
                // the base path, while a relative one is appended after the base's last slash.
                var metaDataRequest = new ContactMetaDataRequest(new Uri(baseUri, contactsFolder.RemoteId));
                var contactsMetaData = await this.RequestExecutor.ExecuteAsync(metaDataRequest, cancellationToken);
                // DistinctBy keeps the first entry per URI so that ToDictionary cannot throw on
                // duplicates. The entry whose Uri equals the folder's RemoteId is excluded, so it
                // is neither requested nor kept from deletion.
                var serverContacts = contactsMetaData.DistinctBy(x => x.Uri)
                    .Where(c => c.Uri != contactsFolder.RemoteId)
                    .ToDictionary(c => c.Uri);
                var folderId = contactsFolder.Id;
                // ForceDelete contacts are left out. The keys are compared with server URIs below,
                // so UniqueIdentifier must hold the same URI string the server reports, and a
                // duplicate UniqueIdentifier makes ToDictionary throw.
                var contactsInDatabase = this.DbContext.Contacts.FindContactsByFolderIdAndNotSyncFlag(
                        folderId, SyncFlag.ForceDelete)
                    .ToDictionary(c => c.UniqueIdentifier, c => c);

                if (contactsFolder.RemoteId != null)
                {
                    // Delete contacts that are in the database, but are no longer contained in the server response
                    List<ulong> contactsToDelete = contactsInDatabase
                        .Where(c => !serverContacts.ContainsKey(c.Key))
                        .Select(c => c.Value.Id)
                        .ToList();
                    // The list may be empty when every local contact is still on the server.
                    this.ContactsDataService.Delete(contactsToDelete);
                }
                
                // Calculate which contacts need to be requested from the server
                List<string> contactsToRequest = serverContacts
                    .Where(c =>
                        !contactsInDatabase.TryGetValue(c.Key, out var contact) || contact.VersionIdentifier != c.Value.ETag)
                    .Select(c => c.Key)
                    .ToList();

                // Contacts need to be added / updated
                if (contactsToRequest.Any())
                {
                    // A cancellation requested during the metadata phase stops the sync here,
                    // before any data request is made.
                    cancellationToken.ThrowIfCancellationRequested();
                    const int maxBatchSize = 100;
                    // Batch is given the page size and the total count, and its callback receives
                    // a start index and a batch size for each page.
                    Batch batch = new Batch(maxBatchSize, contactsToRequest.Count);

                    await batch.ExecuteBatchAsync(async (startIndex, batchSize) =>
                    {
                        var currentBatch = contactsToRequest.Skip(startIndex).Take(batchSize);

                        // The label uses rounded-up division. For 250 contacts the total is (250 +
                        // 99) / 100 = 3, and startIndex 200 is logged as batch 3/3.
                        this.Logger.Log(
                            LogType.Info, $"Synchronizing batch of contacts: {startIndex / maxBatchSize + 1}/{(contactsToRequest.Count + maxBatchSize - 1) / maxBatchSize}");

                        // Each batch sends a single request listing only that page's contact URIs.
                        var dataResponse = await this.RequestExecutor.ExecuteAsync(
                            new ContactDataRequest(new Uri(baseUri, contactsFolder.RemoteId), currentBatch), cancellationToken);

                        // Entries without address data are skipped silently: they raise neither a
                        // completion event nor an Idle state.
                        foreach (ContactData contactData in dataResponse.Where(e => e.AddressData != null))
                        {
                            try
                            {
                                // A null result means the vCard could not be loaded, and the entry
                                // is then skipped without an event.
                                var vCard = VCardHelper.LoadVCard(contactData.AddressData, this.Logger);

                                if (vCard != null)
                                {
                                    var contact = this.vCardToContactFactory.Create(vCard, contactData.ETag, contactData.Uri, contactsFolder.Id);

                                    if (contactsInDatabase.TryGetValue(contactData.Uri, out var existingContact))
                                    {
                                        // Values that exist only locally are carried over from the
                                        // stored row onto the freshly built contact before the
                                        // update.
                                        CopyNonSynchronizableProperties(existingContact, contact);
                                        // The outcome is discarded, so the completion event below
                                        // is raised even when the update was not applied.
                                        this.ContactsDataService.UpdateIfUnchanged(existingContact, contact, out _);
                                    }
                                    else
                                    {
                                        // A URI not already present locally becomes a new row.
                                        this.ContactsDataService.Insert(contact);
                                    }

                                    this.ContactsSynchronizationCompleted.OnNext(
                                        new ContactsSynchronizationCompletedEventArgs()
                                        {
                                            SyncDate = DateTime.UtcNow,
                                            UniqueIdentifier = contact.UniqueIdentifier
                                        });
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                // Rethrowing ends the batch and the whole sync, so the folder's
                                // SyncStatus is not set to Success.
                                throw;
                            }
                            catch (ConnectionInterruptedException)
                            {
                                throw;
                            }
                            catch (Exception e)
                            {
                                // Any other failure loses only this contact, and processing
                                // continues with the next entry.
                                this.Logger.LogException(e);
                            }
                            finally
                            {
                                // Idle is published after every entry that has address data,
                                // whether it succeeded, failed or is rethrowing.
                                this.StateChanged.OnNext(
                                    new ContactsOperationStateChangedEventArgs()
                                    {
                                        State = ContactsOperationState.Idle
                                    });
                            }

                            // Checking between entries lets cancellation stop the sync in the
                            // middle of a batch.
                            cancellationToken.ThrowIfCancellationRequested();
                        }

                        this.Logger.Log(
                            LogType.Info, "Batch synchronized");
                    });
                }

                // This is also reached when nothing needed requesting, so an unchanged folder is
                // still marked successful.
                contactsFolder.SyncStatus = SyncStatus.Success;
                this.DbContext.Folders.Update(new[] { contactsFolder });
            }
        }

        public override Task Execute(SyncContactsServerToClientCommand command, CommandExecutionContext context)
        {
            // The ContactsServerAddress setting must be an absolute URI, otherwise the Uri
            // constructor throws before any request is made.
            var baseUri = new Uri(this.AccountSettings.GetValue<string>(ContactsAccountSettingsDefinitions.ContactsServerAddress));
            // The graceful token governs every metadata and data request and the cancellation
            // checks in SyncContacts.
            return this.SyncContacts(command, baseUri, context.GracefulToken);
        }
    }
}

/*
 * Adds contact-level server operations to the CardDAV handler base. SyncToServer sends a PUT with
 * the contact's vCard for adds and updates, or a DELETE for deletions. SyncFromServer fetches the
 * contact's vCard with retries, rebuilds the contact, keeps its local-only fields, saves it and
 * publishes a completion event. Both paths run through DoSyncOperation: cancellation and
 * connection interruption propagate, and any other error is logged and returned as Failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Adapters;
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Helpers;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.Enums;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Dav.Communication.Delete;
using OfficeSuite.Protocols.Http.Dav.Communication.Put;
using OfficeSuite.Protocols.Http.Dav.Communication.Report;
using OfficeSuite.Protocols.Http.Exceptions;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Contacts.Base
{
    [SuppressMessage("ReSharper", "TemplateIsNotCompileTimeConstantProblem")]
    internal abstract class ContactCommandHandler<TCommand> : CardDavCommandHandler<TCommand>
        where TCommand : ICommand
    {
        /// <summary>
        /// Total attempts, the first one included. Delays between them are 1, 2, 3 and 4 seconds,
        /// so up to 10 seconds of waiting before giving up.
        /// </summary>
        private const int SyncFromServerMaxRetries = 5;

        private readonly IVCardToContactFactory vCardToContactFactory;

        protected ContactCommandHandler(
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
                addressService,
                accountSettingsService,
                contactsOperationSuccessfullyExecutedObserver,
                contactsDataService,
                contactsProvider,
                commandBus,
                dbContext)
        {
            ContactsSynchronizationCompleted = contactsSynchronizationCompletedObserver;
            AccountEmailAddressService = accountEmailAddressService;
            this.vCardToContactFactory = vCardToContactFactory;
        }


        protected IObserver<ContactsSynchronizationCompletedEventArgs> ContactsSynchronizationCompleted { get; }

        protected IAccountEmailAddressService AccountEmailAddressService { get; }


        /// <summary>
        /// Wraps one server operation so that callers get Success or Failure instead of most
        /// exceptions.
        /// </summary>
        protected async Task<SyncOperationState> DoSyncOperation(Func<Task> syncOperation)
        {
            try
            {
                await syncOperation();
                return SyncOperationState.Success;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the caller stops rather than recording a Failure.
                throw;
            }
            catch (ConnectionInterruptedException)
            {
                // Connection interruption also propagates instead of being reported as a Failure.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception becomes Failure after logging, including the
                // InvalidOperationException that SyncFromServer throws for an empty server
                // response.
                var result = SyncOperationState.Failure;
                Logger.Log(LogType.Error, "ContactCommandHandler.DoSyncOperation resulted in SyncOperationState.Failure!");
                Logger.LogException(ex);
                return result;
            }
        }

        /// <summary>
        /// On a miss this logs an error and returns false with contact set to null.
        /// </summary>
        protected bool TryGetContact(string contactUniqueId, out Contact contact)
        {
            contact = ContactsProvider.GetByUniqueIdentifier(contactUniqueId);
            if (contact is null)
            {
                Logger.Log(LogType.Error, "No contact was found with Protocol Id: " + contactUniqueId);
                return false;
            }
            return true;
        }

        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        protected Task<SyncOperationState> SyncToServer(Contact contact, CancellationToken shutdownToken, SyncToServerOperationType operationType)
        {
            Logger.Log(LogType.Verbose, "ContactCommandHandler.SyncToServer: Syncing contact " + contact.UniqueIdentifier + " with DisplayName \"" + contact.DisplayName + "\" to server");
            var uri = AddressService.BuildResourceUri(contact.UniqueIdentifier);
            switch (operationType)
            {
                // Add and Update both send the full vCard with PUT to the same resource URI.
                case SyncToServerOperationType.Add:
                case SyncToServerOperationType.Update:
                    var adapter = new ContactToVCardAdapter(contact, AccountSettings);
                    var addressData = adapter.Content;
                    var putRequest = new ContactPutRequest(uri, addressData);
                    // The lambda defers the request until DoSyncOperation awaits it, so request
                    // failures are mapped to Failure.
                    return DoSyncOperation(() => RequestExecutor.ExecuteAsync(putRequest, shutdownToken));
                case SyncToServerOperationType.Delete:
                    var deleteRequest = new DeleteRequest(uri);
                    return DoSyncOperation(() => RequestExecutor.ExecuteAsync(deleteRequest, shutdownToken));
            }
            // Reached by any operation type other than Add, Update and Delete.
            throw new NotSupportedException($"Sync operation type {operationType} is not yet supported.");
        }


        private void Update(Contact original, Contact updated, out Contact result, bool persistOnlyIfUnchanged)
        {
            // In this mode the stored contact is compared with original, and the update is saved
            // only if it still matches. The result is discarded by SyncFromServer.
            if (persistOnlyIfUnchanged)
            {
                ContactsDataService.UpdateIfUnchanged(original, updated, out result);
                return;
            }
            ContactsDataService.Update(updated, out result);
        }

        protected Task<SyncOperationState> SyncFromServer(Contact originalContact, CancellationToken shutdownToken, bool persistOnlyIfUnchanged)
        {
            return DoSyncOperation(
                async () =>
                {
                    // Null after all attempts leads to the else branch below, which throws, and
                    // DoSyncOperation turns that into Failure.
                    var contactData = await RetryGetContactData(originalContact, shutdownToken);

                    if (contactData is not null)
                    {
                        var vCard = VCardHelper.LoadVCard(contactData.AddressData, Logger);
                        // If the vCard cannot be loaded, nothing is saved and no event is
                        // published, yet the operation still returns Success.
                        if (vCard is not null)
                        {
                            // Uses the ETag and URI from the server and keeps the original's
                            // FolderId, so the contact stays in its local folder.
                            var updatedContact = vCardToContactFactory.Create(vCard, contactData.ETag, contactData.Uri, originalContact.FolderId);

                            CopyNonSynchronizableProperties(originalContact, updatedContact);

                            Update(originalContact, updatedContact, out var _, persistOnlyIfUnchanged);

                            // Published only after the update call, with the current UTC time.
                            ContactsSynchronizationCompleted.OnNext(new ContactsSynchronizationCompletedEventArgs
                            {
                                SyncDate = DateTime.UtcNow,
                                UniqueIdentifier = updatedContact.UniqueIdentifier
                            });
                        }
                    }
                    else
                    {
                        Logger.Log($"Something went wrong. There's an empty response from the server for contact {originalContact.UniqueIdentifier}");
                        throw new InvalidOperationException($"Synchronization from server failed for contact: {originalContact.UniqueIdentifier}");
                    }
                });
        }

        private async Task<ContactData> RetryGetContactData(Contact originalContact, CancellationToken shutdownToken)
        {
            var numRetries = 1;
            ContactData result = default;
            var contactUri = AddressService.BuildResourceUri(originalContact.UniqueIdentifier);
            // Removes the last path segment to get the addressbook URI. For example, a URI ending
            // in /books/home/abc.vcf ends in /books/home/ afterwards.
            var addressbookUri = contactUri.AbsoluteUri.Remove(contactUri.AbsoluteUri.Length - contactUri.Segments.Last().Length);
            // Asks the addressbook collection for this one unique identifier.
            var contactDataRequest = new ContactDataRequest(new Uri(addressbookUri), new[] { originalContact.UniqueIdentifier });
            while (numRetries <= SyncFromServerMaxRetries)
            {
                Logger.Log(LogType.Verbose, $"ContactCommandHandler.RetryGetContactData: Attempt {numRetries}/{SyncFromServerMaxRetries}: Syncing contact {originalContact.UniqueIdentifier} with DisplayName \"{originalContact.DisplayName}\" from server");
                // Takes the first entry that is not null and has address data. An empty response,
                // or entries without data, give null and cause a retry.
                result = (await RequestExecutor.ExecuteAsync(contactDataRequest, shutdownToken)).FirstOrDefault(d => d?.AddressData != null);
                // Stops on the last attempt so the counter never passes the maximum. Attempts are
                // spaced by a growing delay.
                if (numRetries == SyncFromServerMaxRetries || result != null)
                {
                    break;
                }
                numRetries++;
                Logger.Log(LogType.Error, "Contacts server did not return any data. Retrying...");
                // The delay observes the token, so a cancellation during the wait throws
                // OperationCanceledException, which DoSyncOperation rethrows.
                await Task.Delay(TimeSpan.FromSeconds(numRetries - 1), shutdownToken);
            }
            // Null if all five attempts returned no usable data.
            return result;
        }
    }
}

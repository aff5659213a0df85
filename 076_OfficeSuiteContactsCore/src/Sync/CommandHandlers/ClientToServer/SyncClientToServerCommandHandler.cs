/*
 * Pushes locally changed contacts to the server by sending each one through the command bus as a
 * SyncContactCommand that carries its identifier and sync flag. Contacts are sent one after
 * another, and all of them share the caller's execution context. It reports SyncingContacts before
 * the loop and Idle when it finishes, using the state observer it inherits from
 * CardDavCommandHandler. If one contact fails, the error is logged and the loop moves on to the
 * next. Cancellation or a dropped connection instead reports Idle and ends the run by rethrowing.
 */
using OfficeSuite.Contacts.Core.DataProviders;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Core.Sync.CommandHandlers.CardDav.Base;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Commands.Contacts;
using OfficeSuite.Contacts.Core.Sync.Services.ClientToServer;
using OfficeSuite.Contacts.Core.Sync.Services.ServerToClient;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.Execution;
using OfficeSuite.Protocols.Http.Contracts;
using OfficeSuite.Protocols.Http.Exceptions;
using System;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Enums;

namespace OfficeSuite.Contacts.Core.Sync.CommandHandlers.ClientToServer
{
    /// <summary>
    /// Handles SyncClientToServerCommand. Its only dependency beyond the shared CardDav base is the
    /// client-side contacts data service.
    /// </summary>
    internal class SyncClientToServerCommandHandler
        : CardDavCommandHandler<SyncClientToServerCommand>
    {
        /// <summary>
        /// Supplies the list of contacts waiting to be uploaded, which is read once per run.
        /// </summary>
        private readonly IClientContactsDataService clientContactsDataService;

        public SyncClientToServerCommandHandler(
            IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
            IHttpRequestExecutor requestExecutor,
            ILogger logger,
            IContactsAddressService addressService,
            IAccountSettingsService accountSettingsService,
            IObserver<ContactsOperationSuccessfullyExecutedEventArgs> contactsOperationSuccessfullyExecutedObserver,
            ICommandBus commandBus,
            IServerContactsDataService contactsDataService,
            IContactsProvider contactsProvider,
            IClientContactsDataService clientContactsDataService,
            IContactsAccountDbContext dbContext)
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
            this.clientContactsDataService = clientContactsDataService;
        }

        /// <summary>
        /// Completes after the last contact has been attempted, or faults when cancellation or a
        /// connection interruption is rethrown.
        /// </summary>
        public override async Task Execute(SyncClientToServerCommand command, CommandExecutionContext context)
        {
            await this.SyncContacts(command, context);
        }

        private async Task SyncContacts(SyncClientToServerCommand command, CommandExecutionContext context)
        {
            // These checks run before any state event is published, so a bad call produces neither
            // SyncingContacts nor Idle.
            if (command == null)
            {
                throw new ArgumentNullException(nameof(command));
            }

            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            // SyncingContacts is reported only once, before the loop, and holds until every
            // contact has been sent.
            this.StateChanged.OnNext(
                new ContactsOperationStateChangedEventArgs()
                {
                    State = ContactsOperationState.SyncingContacts
                });

            // Only UniqueIdentifier and SyncFlag are read from each item, and both are passed
            // along in the per-contact command.
            var unsyncedContacts = this.clientContactsDataService.GetUnsynchronizedContacts();

            foreach (var unsyncedContact in unsyncedContacts)
            {
                try
                {
                    // Awaiting inside the loop sends contacts strictly one at a time, in the order
                    // returned. Reusing the same context gives every command the same cancellation
                    // state.
                    await this.CommandBus.Execute<SyncContactCommand, CommandExecutionContext>(
                        new SyncContactCommand(unsyncedContact.UniqueIdentifier, unsyncedContact.SyncFlag),
                        context);
                }
                catch (OperationCanceledException)
                {
                    // Idle is reported when the sync stops early.
                    this.StateChanged.OnNext(
                        new ContactsOperationStateChangedEventArgs()
                        {
                            State = ContactsOperationState.Idle
                        });
                    // Rethrowing leaves the loop and skips the final Idle below, so this path
                    // publishes Idle only once.
                    throw;
                }
                catch (ConnectionInterruptedException)
                {
                    // A connection interruption is handled like cancellation: Idle is reported and
                    // the remaining contacts are abandoned.
                    this.StateChanged.OnNext(
                        new ContactsOperationStateChangedEventArgs()
                        {
                            State = ContactsOperationState.Idle
                        });
                    throw;
                }
                catch (Exception e)
                {
                    // Any other failure affects only this contact. For example, if one of ten
                    // contacts throws, it is logged and the other nine are still sent.
                    this.Logger.LogException(e);
                }
            }

            // Idle is reported at the end, so that observers see Idle even when there was
            // nothing to send.
            this.StateChanged.OnNext(
                new ContactsOperationStateChangedEventArgs()
                {
                    State = ContactsOperationState.Idle
                });
        }
    }
}

/*
 * Turns contact sync requests into command objects and posts them to the command dispatcher at a
 * chosen priority. Every method swallows OperationCanceledException, so cancellation ends a call
 * quietly while other exceptions still propagate. A server-to-client sync first refreshes the
 * addressbook tree, then reads the contact folders marked Dirty from the account database and
 * syncs them all concurrently. The shared activeFolderSyncs counter lets those concurrent folder
 * syncs report SyncingContacts and a single Idle state. Several client-to-server entry points post
 * the same parameterless SyncClientToServerCommand and differ only in priority.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Enums;
using OfficeSuite.Contacts.Core.EventArguments;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Commands.ServerToClient;
using OfficeSuite.Contacts.Core.Sync.Dispatching;
using OfficeSuite.Contacts.Storage.Persistence;
using GalreRex.Dav.Domain.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Sync.Dispatching;
using OfficeSuite.Storage.Enums;

namespace OfficeSuite.Contacts.Core.Sync.CommandExecutor
{
    internal class ContactsCommandExecutor : IContactsCommandsExecutor
    {
        private readonly IContactsCommandDispatcher dispatcher;
        private readonly IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver;
        private readonly IContactsAccountDbContext dbContext;
        /// <summary>
        /// Counts folder syncs currently in flight. It is changed only through Interlocked, because
        /// several folder syncs run at once.
        /// </summary>
        private int activeFolderSyncs;

        public ContactsCommandExecutor(
            IContactsCommandDispatcher dispatcher,
            IObserver<ContactsOperationStateChangedEventArgs> stateChangedObserver,
            IContactsAccountDbContext dbContext)
        {
            this.dispatcher = dispatcher;
            this.stateChangedObserver = stateChangedObserver;
            this.dbContext = dbContext;
        }

        /// <summary>
        /// Posts a client-to-server command at Immediate priority.
        /// </summary>
        public async Task ExecuteFolderCommandsAsync(int folderId, CancellationToken cancellationToken = default)
        {
            try
            {
                var command = new SyncClientToServerCommand();
                await dispatcher.PostAsync(command, ExecutionPriority.Immediate, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Asks for an immediate server-to-client sync of a single folder, without changing the
        /// counter or the state events.
        /// </summary>
        public async Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken)
        {
            try
            {
                var command = new SyncContactsServerToClientCommand(folderId);
                await dispatcher.PostAsync(command, ExecutionPriority.Immediate, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task ExecuteSyncFolderClientToServerAsync(int folderId, CancellationToken cancellationToken = default, bool backgroundPriority = false)
        {
            try
            {
                var command = new SyncClientToServerCommand();
                await dispatcher.PostAsync(command, ExecutionPriority.Immediate, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task ExecuteSyncFolderServerToClientAsync(int folderId, CancellationToken cancellationToken = default, bool backgroundPriority = false)
        {
            try
            {
                // The increment is the first step inside the try, so the decrement in finally
                // always pairs with it.
                Interlocked.Increment(ref activeFolderSyncs);
                stateChangedObserver.OnNext(new ContactsOperationStateChangedEventArgs { State = ContactsOperationState.SyncingContacts });
                // Background requests, such as those from SyncServerToClientAsync, run at Normal
                // priority; the others run at Immediate.
                var priority = backgroundPriority ? ExecutionPriority.Normal : ExecutionPriority.Immediate;
                var command = new SyncContactsServerToClientCommand((ulong)folderId);
                await dispatcher.PostAsync(command, priority, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                // Runs on success, on cancellation and on other exceptions. For example, with
                // three folders the counter rises 1, 2, 3 and falls 2, 1, 0, and Idle is published
                // only at 0.
                if (Interlocked.Decrement(ref activeFolderSyncs) == 0)
                {
                    stateChangedObserver.OnNext(new ContactsOperationStateChangedEventArgs { State = ContactsOperationState.Idle });
                }
            }
        }

        /// <summary>
        /// Posts at Normal priority.
        /// </summary>
        public async Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false)
        {
            try
            {
                var command = new SyncClientToServerCommand();
                await dispatcher.PostAsync(command, ExecutionPriority.Normal, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task SyncClientToServerAsync(int folderId, CancellationToken cancellationToken = default)
        {
            try
            {
                var command = new SyncClientToServerCommand();
                await dispatcher.PostAsync(command, ExecutionPriority.Normal, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// The only client-to-server variant whose priority the caller chooses.
        /// </summary>
        public async Task SyncClientToServerAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
        {
            try
            {
                var command = new SyncClientToServerCommand();
                await dispatcher.PostAsync(command, executionPriority, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task SyncServerToClientAsync(ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
        {
            try
            {
                // Awaited before the folder query, so the query runs only after the addressbook
                // command completes.
                await SyncFolderTreeAsync(executionPriority, false, cancellationToken);

                // ToList runs the query once and gives a fixed set of ids for the concurrent syncs
                // below.
                var dirtyFolders = dbContext.Folders
                    .FindByResourceTypeAndSyncStatus(ResourceTypes.Contacts, SyncStatus.Dirty)
                    .Select(f => f.Id)
                    .ToList();

                // All dirty folders sync at the same time. Each one publishes SyncingContacts,
                // and Idle follows once the last running folder sync ends.
                var syncFolderTasks = dirtyFolders
                    .Select(folderId => ExecuteSyncFolderServerToClientAsync((int)folderId, cancellationToken, backgroundPriority: true))
                    .ToList();

                // With no dirty folders this completes at once and no state events are published.
                // If a folder sync fails with anything other than cancellation, the exception
                // propagates past this method's catch.
                await Task.WhenAll(syncFolderTasks);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public async Task SyncFolderTreeAsync(ExecutionPriority executionPriority, bool allowReprioritization, CancellationToken cancellationToken = default)
        {
            try
            {
                var command = new SyncAddressbooksServerToClientCommand();
                await dispatcher.PostAsync(command, executionPriority, cancellationToken);
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Casts the int id to ulong and calls the ulong overload.
        /// </summary>
        public Task ExecuteOpenFolderAsync(int folderId, CancellationToken cancellationToken = default)
            => ExecuteOpenFolderAsync((ulong)folderId, cancellationToken);
    }
}

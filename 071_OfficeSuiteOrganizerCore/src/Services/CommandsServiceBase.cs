/*
 * Exposes folder command execution and client/server synchronization by forwarding each call, with
 * its folder id, priority and cancellation token, to the injected commands executor and awaiting
 * it. No checks, retries or error handling happen here, so exceptions and cancellation from the
 * executor reach the caller unchanged.
 */
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public class CommandsServiceBase : ICommandsService
    {
        /// <summary>
        /// Protected, so derived classes can call the executor for operations not forwarded here.
        /// </summary>
        protected readonly ICommandsExecutor commandsExecutor;

        public CommandsServiceBase(ICommandsExecutor commandsExecutor)
        {
            this.commandsExecutor = commandsExecutor;
        }

        public async Task ExecuteFolderCommandsAsync(ulong folderId, CancellationToken cancellationToken = default)
        {
            await commandsExecutor
                .ExecuteFolderCommandsAsync(folderId, cancellationToken);
        }

        /// <summary>
        /// Unlike the other methods, the cancellation token has no default here, so callers must
        /// pass one.
        /// </summary>
        public async Task ExecuteOpenFolderAsync(ulong folderId, CancellationToken cancellationToken)
        {
            await commandsExecutor.ExecuteOpenFolderAsync(folderId, cancellationToken);
        }

        public async Task ExecuteSyncFolderServerToClientAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
        {
            await commandsExecutor
                .ExecuteSyncFolderServerToClientAsync(folderId, executionPriority, cancellationToken);
        }

        public async Task ExecuteSyncFolderClientToServerAsync(ulong folderId, ExecutionPriority executionPriority, CancellationToken cancellationToken = default)
        {
            await commandsExecutor
                .ExecuteSyncFolderClientToServerAsync(folderId, executionPriority, cancellationToken);
        }

        /// <summary>
        /// This overload takes no folder id and passes the backgroundPriority flag along as is. The
        /// token comes before the flag, so to set the flag while keeping the default token, callers
        /// must either pass a token or name the argument.
        /// </summary>
        public async Task SyncClientToServerAsync(CancellationToken cancellationToken = default, bool backgroundPriority = false)
        {
            await commandsExecutor
                .SyncClientToServerAsync(cancellationToken, backgroundPriority);
        }

        public async Task SyncClientToServerAsync(ulong folderId, CancellationToken cancellationToken = default)
        {
            await commandsExecutor
                .SyncClientToServerAsync(folderId, cancellationToken);
        }
    }
}

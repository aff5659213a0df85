/*
 * Handles a folder-tree sync command on an IMAP connection by asking a factory for a hierarchy
 * synchronizer bound to the context's client and returning its synchronization task, choosing
 * which cancellation tokens it honours.
 */
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Imap;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Imap.Handlers
{
    internal class SyncFolderTreeCommandHandler : OfficeSuite.Organizer.Core.Sync.CommandHandlers.ICommandHandler<OfficeSuite.Mail.Core.Commands.SyncFolderTreeCommand, OfficeSuite.Mail.Core.Imap.ImapCommandExecutionContext>
    {
        /// <summary>
        /// Maps an IMAP client to a folder-hierarchy synchronizer; Execute calls it once per
        /// command with the context's client.
        /// </summary>
        private readonly Func<IImapClient, IFolderHierarchySynchronizer<Folder>> foldersTreeSynchronizatorFactory;

        public SyncFolderTreeCommandHandler(Func<IImapClient, IFolderHierarchySynchronizer<Folder>> foldersTreeSynchronizatorFactory)
        {
            this.foldersTreeSynchronizatorFactory = foldersTreeSynchronizatorFactory;
        }

        public Task Execute(SyncFolderTreeCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            var imapClient = context.ImapClient;
            var gracefulToken = gracefulCancellationToken;
            var shutdownToken = shutdownCancellationToken;

            // Commands that cannot be cancelled get CancellationToken.None instead of the graceful
            // token, so only the shutdown token can stop them; the task is returned unawaited, so
            // failures surface to whoever awaits it.
            var syncTask = foldersTreeSynchronizatorFactory(imapClient)
                .SynchronizeAsync(command.CanBeCancelled ? gracefulToken : CancellationToken.None, shutdownToken);

            return syncTask;
        }
    }
}

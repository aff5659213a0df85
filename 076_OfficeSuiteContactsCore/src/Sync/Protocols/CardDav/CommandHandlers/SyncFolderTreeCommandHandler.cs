/*
 * Handles a SyncFolderTreeCommand by running the folder-tree synchronizer and returning its task.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Dispatching;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers;

internal class SyncFolderTreeCommandHandler : ICommandHandler<SyncFolderTreeCommand, CommandExecutionContext>
{
    private readonly IFolderTreeSynchronizer folderTreeSynchronizer;
    private readonly ILogger logger;

    public SyncFolderTreeCommandHandler(IFolderTreeSynchronizer folderTreeSynchronizer, ILogger logger)
    {
        this.folderTreeSynchronizer = folderTreeSynchronizer;
        this.logger = logger;
    }

    public Task Execute(SyncFolderTreeCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // The command and context carry nothing this handler reads. Only the graceful token
        // reaches the folder-tree synchronizer, so the tree pass sees graceful stop requests.
        return folderTreeSynchronizer.Synchronize(gracefulCancellationToken);
    }
}

/*
 * Handles a SyncFolderServerToClientCommand by running the server-to-client synchronizer for the
 * single folder that the command names, and returns that task.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers;

internal class SyncFolderServerToClientCommandHandler : ICommandHandler<SyncFolderServerToClientCommand, CommandExecutionContext>
{
    private readonly IFolderServerToClientSynchronizer folderServerToClientSynchronizer;
    private readonly ILogger logger;

    public SyncFolderServerToClientCommandHandler(IFolderServerToClientSynchronizer folderServerToClientSynchronizer, ILogger logger)
    {
        this.folderServerToClientSynchronizer = folderServerToClientSynchronizer;
        this.logger = logger;
    }

    public Task Execute(SyncFolderServerToClientCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Only FolderId is taken from the command, and only the graceful token is forwarded. After
        // this command executes, CardDavContactsSpooler raises folder-synchronization-completed
        // for the same FolderId.
        return folderServerToClientSynchronizer.Synchronize(command.FolderId, gracefulCancellationToken);
    }
}

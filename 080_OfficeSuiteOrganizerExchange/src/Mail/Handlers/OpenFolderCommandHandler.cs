using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

/// <summary>
/// Exchange-specific OpenFolderCommand handler
///
/// This handler orchestrates three sub-commands:
/// 1. ExecuteDependentQueue - Uploads pending operations (moves, deletes, etc.)
/// 2. SyncFolderClientToServer - Syncs client changes to remote server
/// 3. SyncFolderServerToClient - Syncs latest messages from remote server
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="OpenFolderCommandHandler"/> class.
/// </remarks>
internal class OpenFolderCommandHandler(
    Func<ExecuteDependentQueueCommandHandler> executeDependentQueueCommandHandlerFactory,
    Func<SyncFolderClientToServerCommandHandler>
        syncFolderClientToServerCommandHandlerFactory,
    Func<SyncFolderServerToClientCommandHandler>
        syncFolderServerToClientCommandHandlerFactory)
    : ICommandHandler<OpenFolderCommand, ExchangeCommandExecutionContext>
{
    /// <summary>
    /// Each sub-command gets a fresh handler from its factory, and the three run strictly in
    /// sequence. The first one must finish before the next starts.
    /// </summary>
    public async Task Execute(OpenFolderCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Pending operations go first, so the server already reflects local moves and deletes
        // before this folder is synced.
        await executeDependentQueueCommandHandlerFactory().Execute(
            new ExecuteDependentQueueCommand(), context, gracefulCancellationToken,
            shutdownCancellationToken);

        // Local changes are sent before server changes are fetched. This keeps the download from
        // overwriting edits that have not been uploaded yet.
        await syncFolderClientToServerCommandHandlerFactory().Execute(
            new SyncFolderClientToServerCommand(command.FolderId), context,
            gracefulCancellationToken, shutdownCancellationToken);

        // This always passes true as the second argument, and it runs last so the folder shows the
        // server state after the uploads.
        await syncFolderServerToClientCommandHandlerFactory().Execute(
            new SyncFolderServerToClientCommand(command.FolderId, true), context,
            gracefulCancellationToken, shutdownCancellationToken);
    }
}

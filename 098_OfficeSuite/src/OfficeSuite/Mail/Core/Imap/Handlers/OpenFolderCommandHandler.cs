/*
 * Opening a folder runs a client-to-server sync of it: the handler builds a sync command from the
 * folder id and passes it on with the same context and both cancellation tokens.
 */
using OfficeSuite.Mail.Core.Commands;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal class OpenFolderCommandHandler : FolderCommandHandlerBase<OpenFolderCommand, ImapCommandExecutionContext>
{
    private readonly Func<SyncFolderClientToServerCommandHandler> syncFolderClientToServerCommandHandlerFactory;

    public OpenFolderCommandHandler(Func<SyncFolderClientToServerCommandHandler> syncFolderClientToServerCommandHandlerFactory)
    {
        this.syncFolderClientToServerCommandHandlerFactory = syncFolderClientToServerCommandHandlerFactory;
    }

    public override Task ExecuteInternal(OpenFolderCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // The factory is invoked on every execution rather than once in the constructor, and the
        // sync handler's task is returned without awaiting.
        return syncFolderClientToServerCommandHandlerFactory.Invoke()
            .Execute(new SyncFolderClientToServerCommand(command.FolderId), context, gracefulCancellationToken, shutdownCancellationToken);
    }
}

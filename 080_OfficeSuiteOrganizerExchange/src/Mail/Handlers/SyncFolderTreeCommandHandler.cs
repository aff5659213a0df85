/*
 * Runs a folder-tree command by building a hierarchy synchronizer for the context's
 * ExchangeService and handing both cancellation tokens to it.
 */
using Microsoft.Exchange.WebServices.Data;

using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class SyncFolderTreeCommandHandler(Func<ExchangeService, IFolderHierarchySynchronizer<OfficeSuite.Mail.Storage.Entities.Folder>> folderHierarchySynchronizatorFactory) : ICommandHandler<SyncFolderTreeCommand, ExchangeCommandExecutionContext>
{
    public Task Execute(SyncFolderTreeCommand command,
        ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken)
    {
        // A new synchronizer is built from the factory on each call, using the service in the
        // current context.
        IFolderHierarchySynchronizer<OfficeSuite.Mail.Storage.Entities.Folder> synchronizer = folderHierarchySynchronizatorFactory(context.ExchangeService);
        // The synchronizer's task is returned without being awaited, so its exceptions reach the
        // caller when the caller awaits it.
        return synchronizer.SynchronizeAsync(gracefulCancellationToken, shutdownCancellationToken);
    }
}

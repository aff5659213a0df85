/*
 * Brings the local calendar folder hierarchy in line with the server's by building a folder
 * hierarchy synchronizer around the context's Exchange service and running it; this handler reads
 * no data from the command itself.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using Folder = OfficeSuite.Calendar.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Calendar.Handlers;

internal class SyncFolderTreeCommandHandler : ICommandHandler<SyncFolderTreeCommand, ExchangeCommandExecutionContext>
{
    private readonly Func<ExchangeService, IFolderHierarchySynchronizer<Folder>> folderHierarchySynchronizatorFactory;

    public SyncFolderTreeCommandHandler(Func<ExchangeService, IFolderHierarchySynchronizer<Folder>> folderHierarchySynchronizatorFactory)
    {
        this.folderHierarchySynchronizatorFactory = folderHierarchySynchronizatorFactory;
    }

    public Task Execute(SyncFolderTreeCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var exchangeService = context.ExchangeService;
        var folderHierarchySynchronizator = folderHierarchySynchronizatorFactory(exchangeService);

        // A new synchronizer is made for each command, and its task is returned without being
        // awaited, with both cancellation tokens passed through unchanged.
        return folderHierarchySynchronizator.SynchronizeAsync(gracefulCancellationToken, shutdownCancellationToken);
    }
}

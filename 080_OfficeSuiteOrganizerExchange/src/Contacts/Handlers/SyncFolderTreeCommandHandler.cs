/*
 * Handles the contacts folder-tree sync command by creating a folder hierarchy synchronizer for
 * the context's ExchangeService and returning its SynchronizeAsync task. The command's own fields
 * are never read, so each execution synchronizes the whole hierarchy that the synchronizer covers.
 */
using OfficeSuite.Contacts.Storage.Entities;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using System;
using System.Threading;
using System.Threading.Tasks;
using Folder = OfficeSuite.Contacts.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Exchange.Contacts.Handlers;

internal class SyncFolderTreeCommandHandler : ICommandHandler<SyncFolderTreeCommand, ExchangeCommandExecutionContext>
{
    private readonly Func<ExchangeService, IFolderHierarchySynchronizer<Folder>> folderHierarchySynchronizatorFactory;

    public SyncFolderTreeCommandHandler(
        Func<ExchangeService, IFolderHierarchySynchronizer<Folder>> folderHierarchySynchronizatorFactory)
    {
        this.folderHierarchySynchronizatorFactory = folderHierarchySynchronizatorFactory;
    }

    public Task Execute(SyncFolderTreeCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var exchangeService = context.ExchangeService;
        // The factory is called on each execution so the synchronizer uses this context's service
        // instance; no synchronizer is kept between calls.
        var folderHierarchySynchronizator = folderHierarchySynchronizatorFactory.Invoke(exchangeService);

        return folderHierarchySynchronizator.SynchronizeAsync(gracefulCancellationToken, shutdownCancellationToken);
    }
}

/*
 * Pushes local calendar changes to the Exchange server by creating a client-to-server synchronizer
 * for the context's Exchange service and running it.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;

namespace OfficeSuite.Organizer.Exchange.Calendar.Handlers;

internal class SyncClientToServerCommandHandler : ICommandHandler<SyncClientToServerCommand, ExchangeCommandExecutionContext>
{
    private readonly Func<ExchangeService, IClientToServerSynchronizer> clientToServerSynchronizerFactory;

    public SyncClientToServerCommandHandler(Func<ExchangeService, IClientToServerSynchronizer> clientToServerSynchronizerFactory)
    {
        this.clientToServerSynchronizerFactory = clientToServerSynchronizerFactory;
    }

    public Task Execute(SyncClientToServerCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var exchangeService = context.ExchangeService;
        // A fresh synchronizer is built for each command and is bound to this context's service.
        var synchronizer = clientToServerSynchronizerFactory(exchangeService);

        // The synchronizer's task is returned without being awaited, so its exceptions surface
        // where the caller awaits it, and both tokens are forwarded unchanged.
        return synchronizer.Synchronize(gracefulCancellationToken, shutdownCancellationToken);
    }
}

/*
 * Handles the command that pushes local contact changes to the Exchange server. Each Execute
 * builds a fresh synchronizer for the context's ExchangeService through the injected factory and
 * returns its Synchronize task, so the handler keeps no sync state between calls.
 */
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Framework;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Exchange.Contacts.Handlers;

internal class SyncClientToServerCommandHandler : ICommandHandler<SyncClientToServerCommand, ExchangeCommandExecutionContext>
{
    private readonly ILogger logger;

    private readonly Func<ExchangeService, IClientToServerSynchronizer> clientToServerSynchronizerFactory;

    public SyncClientToServerCommandHandler(
        ILogger logger,
        Func<ExchangeService, IClientToServerSynchronizer> clientToServerSynchronizerFactory)
    {
        this.logger = logger;
        this.clientToServerSynchronizerFactory = clientToServerSynchronizerFactory;
    }

    public Task Execute(SyncClientToServerCommand command, ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // A new synchronizer is created on every execution, which binds it to this context's
        // service connection rather than to one captured at construction.
        var clientToServerSynchronizer = clientToServerSynchronizerFactory.Invoke(context.ExchangeService);

        // Both cancellation tokens are passed through unchanged; the task is returned without
        // being awaited, so its exceptions surface to the caller.
        return clientToServerSynchronizer.Synchronize(gracefulCancellationToken, shutdownCancellationToken);
    }
}

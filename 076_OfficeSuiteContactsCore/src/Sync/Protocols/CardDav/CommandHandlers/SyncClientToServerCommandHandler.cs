/*
 * Handles a SyncClientToServerCommand by starting the client-to-server synchronizer and returning
 * its task unchanged.
 */
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Contacts.Core.Sync.Commands;
using OfficeSuite.Contacts.Core.Sync.Services;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.CommandHandlers;

internal class SyncClientToServerCommandHandler : ICommandHandler<SyncClientToServerCommand, CommandExecutionContext>
{
    private readonly IClientToServerSynchronizer clientToServerSynchronizer;

    public SyncClientToServerCommandHandler(IClientToServerSynchronizer clientToServerSynchronizer)
    {
        this.clientToServerSynchronizer = clientToServerSynchronizer;
    }

    public Task Execute(SyncClientToServerCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // Both tokens are passed through, so the synchronizer can respond to a graceful stop and
        // to shutdown separately. This handler reads nothing from the command or the context.
        return clientToServerSynchronizer.Synchronize(gracefulCancellationToken, shutdownCancellationToken);
    }
}

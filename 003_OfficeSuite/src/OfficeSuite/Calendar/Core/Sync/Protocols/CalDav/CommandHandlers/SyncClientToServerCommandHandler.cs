/*
 * Runs a client-to-server synchronization when a SyncClientToServerCommand is dispatched; the
 * command and context carry no data used here.
 */
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Services;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;

internal class SyncClientToServerCommandHandler : ICommandHandler<SyncClientToServerCommand, CommandExecutionContext>
{
	#region Construction

	public SyncClientToServerCommandHandler(IClientToServerSynchronizer clientToServerSynchronizer)
	{
		this.clientToServerSynchronizer = clientToServerSynchronizer;
	}

	#endregion

	#region Methods

	public Task Execute(SyncClientToServerCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		// Both tokens are forwarded, and the synchronizer's task is returned as is.
		return clientToServerSynchronizer.Synchronize(gracefulCancellationToken, shutdownCancellationToken);
	}

	#endregion

	#region Fields

	private readonly IClientToServerSynchronizer clientToServerSynchronizer;

	#endregion
}

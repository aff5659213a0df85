/*
 * Synchronizes one folder from server to client, taking the folder id from the dispatched command
 * and handing it to the folder synchronizer.
 */
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;

internal class SyncFolderServerToClientCommandHandler : ICommandHandler<SyncFolderServerToClientCommand, CommandExecutionContext>
{
	#region Construction

	public SyncFolderServerToClientCommandHandler(IFolderServerToClientSynchronizer folderServerToClientSynchronizer)
	{
		this.folderServerToClientSynchronizer = folderServerToClientSynchronizer;
	}

	#endregion

	#region Methods

	public Task Execute(SyncFolderServerToClientCommand command, CommandExecutionContext context,
		CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		// Only the graceful token is forwarded; the shutdown token is not passed to the
		// synchronizer.
		return folderServerToClientSynchronizer.Synchronize(command.FolderId, gracefulCancellationToken);
	}

	#endregion

	#region Fields

	private readonly IFolderServerToClientSynchronizer folderServerToClientSynchronizer;

	#endregion
}

/*
 * Synchronizes the folder tree when a SyncFolderTreeCommand is dispatched, ignoring the command
 * and context.
 */
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Protocols.Abstractions.Folders;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;

internal class SyncFolderTreeCommandHandler : ICommandHandler<SyncFolderTreeCommand, CommandExecutionContext>
{
	#region Construction

	public SyncFolderTreeCommandHandler(IFolderTreeSynchronizer folderTreeSynchronizer)
	{
		this.folderTreeSynchronizer = folderTreeSynchronizer;
	}

	#endregion

	#region Methods

	public Task Execute(SyncFolderTreeCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		// Only the graceful token is forwarded; the shutdown token is unused.
		return folderTreeSynchronizer.Synchronize(gracefulCancellationToken);
	}

	#endregion

	#region Fields

	private readonly IFolderTreeSynchronizer folderTreeSynchronizer;

	#endregion
}

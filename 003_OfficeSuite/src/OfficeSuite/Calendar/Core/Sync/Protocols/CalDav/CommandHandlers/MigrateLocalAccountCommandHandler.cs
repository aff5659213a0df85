/*
 * Runs the local-account folder migration when a MigrateLocalAccountCommand is dispatched, passing
 * both cancellation tokens through and ignoring the command and context.
 */
using OfficeSuite.Calendar.Core.Sync.Commands;
using OfficeSuite.Calendar.Core.Sync.Services.Folders;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Calendar.Core.Sync.Protocols.CalDav.CommandHandlers;

internal class MigrateLocalAccountCommandHandler : ICommandHandler<MigrateLocalAccountCommand, CommandExecutionContext>
{
	#region Construction

	public MigrateLocalAccountCommandHandler(ILocalCalendarAccountFoldersMigrator localAccountMigrator)
	{
		this.localAccountMigrator = localAccountMigrator;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Returns the migrator's task directly, so its failures and cancellation reach the caller
	/// unchanged.
	/// </summary>
	public Task Execute(MigrateLocalAccountCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
	{
		return localAccountMigrator.Migrate(gracefulCancellationToken, shutdownCancellationToken);
	}

	#endregion

	#region Fields

	private readonly ILocalCalendarAccountFoldersMigrator localAccountMigrator;

	#endregion
}

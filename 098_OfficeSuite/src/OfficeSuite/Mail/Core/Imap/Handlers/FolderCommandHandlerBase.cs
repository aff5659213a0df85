/*
 * Base for IMAP folder-command handlers: the public Execute required by ICommandHandler awaits the
 * abstract ExecuteInternal with the same arguments, so subclasses supply only ExecuteInternal. The
 * constraints limit commands to IFolderCommand and contexts to ImapCommandExecutionContext or a
 * subtype.
 */
using System.Threading.Tasks;
using System.Threading;
using OfficeSuite.Organizer.Core.Sync.Commands;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

abstract class FolderCommandHandlerBase<TCommand, TContext>: ICommandHandler<TCommand, TContext>
where TCommand : IFolderCommand
where TContext : ImapCommandExecutionContext
{
	public async Task Execute(TCommand command, TContext context, CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken)
	{
		await this.ExecuteInternal(command, context, gracefulCancellationToken, shutdownCancellationToken);
	}

	public abstract Task ExecuteInternal(TCommand command, TContext context,
		CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken);
}

/*
 * Handles DownloadMessagePartContentCommand through FolderCommandHandlerBase, so the command bus
 * reaches ExecuteInternal by way of the base class's Execute. The constructor keeps a logger, the
 * account database context and a message-part downloader.
 */
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal class DownloadMessagePartContentCommandHandler :
	FolderCommandHandlerBase<DownloadMessagePartContentCommand, ImapCommandExecutionContext>
{
	private readonly ILogger logger;
	private readonly IMailAccountDbContext mailDbContext;
	private readonly IMessagePartDownloader messagePartDownloader;

	public DownloadMessagePartContentCommandHandler(
		ILogger logger, IMailAccountDbContext mailDbContext, IMessagePartDownloader messagePartDownloader)
	{
		this.logger = logger;
		this.mailDbContext = mailDbContext;
		this.messagePartDownloader = messagePartDownloader;
	}

	public override Task ExecuteInternal(DownloadMessagePartContentCommand command,
		ImapCommandExecutionContext context,
		CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken)
	{
		// Returns an already completed task, so a caller awaiting it continues at once.
		return Task.CompletedTask;
	}
}

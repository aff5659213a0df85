/*
 * Copies one stored message's full raw content from the IMAP server into a new local file. The
 * message summary is looked up by the command's id, then its folder, and the folder is resolved on
 * the server through ImapFolderUtils and opened read-write if it is not already open. The message
 * is streamed by its UID into the file named by the command. A missing summary, folder or remote
 * folder, or a folder that still isn't open, ends the call quietly with a completed task. The
 * graceful token is checked once, before any work; the shutdown token is passed to the network
 * calls.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

internal class DownloadMessageCommandHandler :
	ICommandHandler<DownloadMessageCommand, ImapCommandExecutionContext>
{
	private readonly ILogger logger;
	private readonly IMailAccountDbContext mailAccountDbContext;
	private readonly ImapFolderUtils imapFolderUtils;

	public DownloadMessageCommandHandler(
		ILogger logger, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
	{
		this.logger = logger;
		this.mailAccountDbContext = mailAccountDbContext;
		this.imapFolderUtils = imapFolderUtils;
	}

	public Task Execute(DownloadMessageCommand command,
		ImapCommandExecutionContext context,
		CancellationToken gracefulCancellationToken,
		CancellationToken shutdownCancellationToken)
	{
		logger.LogInfo("DownloadMessageCommand: executing...");

		if (!gracefulCancellationToken.IsCancellationRequested)
		{
			var folder = default(Storage.Entities.Folder);
			var messageSummary = mailAccountDbContext.MailMessageSummaries.Find((ulong)command.MessageId);

			if (messageSummary is not null)
				folder = mailAccountDbContext.Folders.Find(messageSummary.RemoteFolderId);

			if (messageSummary is not null && folder is not null)
			{
				var remoteFolder =
					imapFolderUtils.GetRemoteFolder(context.ImapClient as MailKit.Net.Imap.ImapClient, folder, shutdownCancellationToken);

				if (remoteFolder is not null)
				{
					if (!remoteFolder.IsOpen)
						remoteFolder.Open(MailKit.FolderAccess.ReadWrite);

					if (remoteFolder.IsOpen)
					{
						using var remoteStream =
							remoteFolder.GetStream(new MailKit.UniqueId(System.Convert.ToUInt32(messageSummary.RemoteId)),
								string.Empty, shutdownCancellationToken);

						// An existing file is refused rather than written over, because
						// File.OpenWrite would open it without truncating and leave any trailing
						// old bytes.
						if (File.Exists(command.FilePath))
							throw new IOException($"File with name {command.FilePath} already exists");

						using var fs = File.OpenWrite(command.FilePath);
						remoteStream.CopyTo(fs);
					}
				}
			}
		}

		return Task.CompletedTask;
	}
}

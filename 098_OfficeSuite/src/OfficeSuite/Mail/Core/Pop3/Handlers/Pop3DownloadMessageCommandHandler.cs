/*
 * Downloads one stored message from the POP3 server into a file. Execute finds the local summary
 * by the command's message id and fetches the server's UID list. It turns the summary's RemoteId
 * into that UID's position in the list and copies the raw message stream at that index to
 * command.FilePath. If the summary is missing or a graceful cancellation was already requested,
 * nothing happens; a UID no longer on the server is only logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Framework;
using MailKit;
using MimeKit;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;


namespace OfficeSuite.Mail.Core.Pop3.Handlers;

internal class Pop3DownloadMessageCommandHandler : ICommandHandler<DownloadMessageCommand, Pop3CommandExecutionContext>
{
    private readonly ILogger logger;
    private readonly IMailAccountDbContext storageContext;

    public Pop3DownloadMessageCommandHandler(ILogger logger, IMailAccountDbContext storageContext)
    {
        this.logger = logger;
        this.storageContext = storageContext;
    }

    public Task Execute(DownloadMessageCommand command, Pop3CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        logger.LogInfo("Pop3DownloadMessageCommand: executing...");

        if (!gracefulCancellationToken.IsCancellationRequested)
        {
            var messageSummary = storageContext.MailMessageSummaries.Find((ulong)command.MessageId);

            if (messageSummary != null)
            {
                var remoteUids = context.Pop3Connection.GetMessageUids();

                // Maps each UID to its list position; duplicate UIDs would make ToDictionary throw
                // ArgumentException.
                var uidToIndexMapping = remoteUids.ToDictionary(x => x, x => remoteUids.IndexOf(x));

                if (uidToIndexMapping.ContainsKey(messageSummary.RemoteId))
                {
                    var remoteIndex = uidToIndexMapping[messageSummary.RemoteId];

                    // Only the shutdown token reaches the network read, so a graceful cancellation
                    // does not interrupt a download that has already started.
                    using var stream = context.Pop3Connection.GetStream(remoteIndex, false, shutdownCancellationToken);
                    // FileMode.Create truncates an existing file, so no trailing bytes remain after
                    // the copy.
                    using var fileStream = new FileStream(command.FilePath, FileMode.Create, FileAccess.Write);

                    stream.CopyTo(fileStream);
                }
                else
                {
                    logger.LogInfo($"Pop3DownloadMessageCommand: Message with UID '{messageSummary.RemoteId}' does not exist on the server.");
                }
            }
        }

        // All work above is synchronous, so a completed task is returned.
        return Task.CompletedTask;
    }
}

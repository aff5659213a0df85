using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers;

/// <summary>
/// Carries messages moved locally to the server: those of the operation that are still in its source server folder
/// move to the destination's server folder, and each records its new server folder and, where the server tells it,
/// its new identifier there. A move the server refuses is reported.
/// </summary>
internal class MoveMessageCommandHandler : ICommandHandler<MoveMessageCommand, ImapCommandExecutionContext>
{
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ImapFolderUtils imapFolderUtils;

    public MoveMessageCommandHandler(IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
    {
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.imapFolderUtils = imapFolderUtils;
    }

    public Task Execute(MoveMessageCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var operation = command.MailOperation;
        // The operation stores local message ids joined by '|', for example "12|40|7".
        var messageIds = operation.MessageIds.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse).ToList();
        var messages = mailAccountDbContext.MailMessageSummaries.FindRemoteMessagesInFolder(operation.SourceFolderId!.Value, messageIds)
            .Where(m => uint.TryParse(m.RemoteId, out _))
            .ToList();
        if (messages.Count == 0)
        {
            return Task.CompletedTask;
        }

        var sourceFolder = mailAccountDbContext.Folders.Find(operation.SourceFolderId.Value);
        var destinationFolder = mailAccountDbContext.Folders.Find(operation.DestinationFolderId!.Value);
        var remoteSource = imapFolderUtils.GetRemoteFolder(context.ImapClient as ImapClient, sourceFolder, shutdownCancellationToken);
        var remoteDestination = imapFolderUtils.GetRemoteFolder(context.ImapClient as ImapClient, destinationFolder, shutdownCancellationToken);
        if (remoteSource == null || remoteDestination == null)
        {
            return Task.CompletedTask;
        }

        UniqueIdMap movedIds;
        try
        {
            remoteSource.Open(FolderAccess.ReadWrite, shutdownCancellationToken);
            movedIds = remoteSource.MoveTo(messages.Select(m => new UniqueId(uint.Parse(m.RemoteId))).ToList(), remoteDestination, shutdownCancellationToken);
        }
        catch (ImapCommandException e)
        {
            activityObserver.OnNext(new ActivityInfo(Activity.MessageMoveOperationFailed, ActivityType.Error,
                new[] { sourceFolder.RemoteName ?? "", destinationFolder.RemoteName ?? "" }, e.Message ?? ""));
            return Task.CompletedTask;
        }

        using var transaction = mailAccountDbContext.BeginTransaction();
        foreach (var message in messages)
        {
            message.RemoteFolderId = destinationFolder.Id;
            // Without the server's new identifier the message has none in its new folder, until its next sync.
            message.RemoteId = movedIds.TryGetValue(new UniqueId(uint.Parse(message.RemoteId)), out var movedId) ? movedId.Id.ToString() : null;
        }

        mailAccountDbContext.MailMessageSummaries.Update(messages);
        transaction.Commit();
        return Task.CompletedTask;
    }
}

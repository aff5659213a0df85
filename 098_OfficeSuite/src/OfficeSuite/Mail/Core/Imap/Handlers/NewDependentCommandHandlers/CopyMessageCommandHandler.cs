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
/// Carries messages copied locally to the server: the originals of the operation's copies, where they are in its
/// source server folder, are copied to the destination's server folder, and each copy records its server folder and,
/// where the server tells it, its identifier there. A copy the server refuses is reported.
/// </summary>
internal class CopyMessageCommandHandler : ICommandHandler<CopyMessageCommand, ImapCommandExecutionContext>
{
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ImapFolderUtils imapFolderUtils;

    public CopyMessageCommandHandler(IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
    {
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.imapFolderUtils = imapFolderUtils;
    }

    public Task Execute(CopyMessageCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var operation = command.MailOperation;
        // The operation stores the local copies' ids joined by '|'; each copy names its original in CopyOf.
        var copyIds = operation.MessageIds.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(ulong.Parse).ToList();
        var copies = mailAccountDbContext.MailMessageSummaries.Find(copyIds).Where(m => m.CopyOf != null).ToList();
        var originals = mailAccountDbContext.MailMessageSummaries
            .FindRemoteMessagesInFolder(operation.SourceFolderId!.Value, copies.Select(m => m.CopyOf!.Value).ToList())
            .Where(m => uint.TryParse(m.RemoteId, out _))
            .ToDictionary(m => m.Id);
        copies = copies.Where(m => originals.ContainsKey(m.CopyOf!.Value)).ToList();
        if (copies.Count == 0)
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

        UniqueId OriginalId(ulong copyOf) => new UniqueId(uint.Parse(originals[copyOf].RemoteId));
        UniqueIdMap copiedIds;
        try
        {
            remoteSource.Open(FolderAccess.ReadOnly, shutdownCancellationToken);
            copiedIds = remoteSource.CopyTo(copies.Select(m => OriginalId(m.CopyOf!.Value)).ToList(), remoteDestination, shutdownCancellationToken);
        }
        catch (ImapCommandException e)
        {
            activityObserver.OnNext(new ActivityInfo(Activity.MessageCopyOperationFailed, ActivityType.Error,
                new[] { sourceFolder.RemoteName ?? "", destinationFolder.RemoteName ?? "" }, e.Message ?? ""));
            return Task.CompletedTask;
        }

        using var transaction = mailAccountDbContext.BeginTransaction();
        foreach (var copy in copies)
        {
            copy.RemoteFolderId = destinationFolder.Id;
            // Without the server's identifier the copy has none, and the queue's end leaves it to the next sync.
            copy.RemoteId = copiedIds.TryGetValue(OriginalId(copy.CopyOf!.Value), out var copiedId) ? copiedId.Id.ToString() : null;
        }

        mailAccountDbContext.MailMessageSummaries.Update(copies);
        transaction.Commit();
        return Task.CompletedTask;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using MailKit.Net.Pop3;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Pop3.Handlers;

internal partial class Pop3SyncFolderServerToClientCommandHandler
{
    /// <summary>
    /// One download pass into the inbox: the messages whose UIDs the store does not hold are fetched, newest first,
    /// each kept in the hidden temporary folder until its parts are stored and then moved to the inbox, so a failure
    /// in between leaves it out of sight and it is fetched again next time. Cancellation is checked between messages.
    /// </summary>
    public Task Execute(SyncFolderServerToClientCommand command, Pop3CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        logger.LogInfo("Pop3SyncFolderServerToClientCommand: executing...");

        folderStructure.EnsureLocalFolders();

        var connection = context.Pop3Connection;
        // Every stored message is keyed by its POP3 UID, so a server without UIDL cannot be followed.
        if (!connection.Capabilities.HasFlag(Pop3Capabilities.UIDL))
        {
            throw new NotSupportedException("POP3 mail servers that do not support UID are not supported.");
        }

        var remoteUids = connection.GetMessageUids(shutdownCancellationToken);
        var localUids = new HashSet<string>(mailAccountDbContext.MailMessageSummaries.AsEnumerable().Select(m => m.RemoteId));
        var remoteUidsToInsert = remoteUids.Except(localUids).Reverse().ToList();
        // POP3 takes a message's position in the server's list, not its UID.
        var uidToIndexMapping = remoteUids.Select((uid, index) => (uid, index)).ToDictionary(x => x.uid, x => x.index);

        var folders = mailAccountDbContext.Folders;
        // The repository's special folders are frozen copies: the inbox is read again to be changed.
        var inboxFolder = folders.Find(folders.InboxFolder.Id);
        var tempFolder = folders.TempFolder;

        var added = new List<ulong>();
        foreach (var remoteUid in remoteUidsToInsert)
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();

            var index = uidToIndexMapping[remoteUid];
            var mimeMessage = connection.GetMessage(index, shutdownCancellationToken);
            var messageSize = connection.GetMessageSize(index, shutdownCancellationToken);
            var summary = pop3EntityFactory.CreateMailMessageSummary(account, tempFolder.Id, mimeMessage, remoteUid, messageSize);

            mailMessageUtils.SaveCacheMessagesWithAddressesAndParts(new[] { summary }, shutdownCancellationToken);
            mailMessageUtils.SaveMessageParts(mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).ToList(), summary);

            summary.FolderId = inboxFolder.Id;
            summary.RemoteFolderId = inboxFolder.Id;
            mailAccountDbContext.MailMessageSummaries.Update(summary);
            added.Add(summary.Id);
        }

        // The account's indexer takes the new messages, with their parts, into the search index.
        indexer.WakeUp(added);

        var previousSyncDate = inboxFolder.LastSyncDateUtc;

        var uidsToDelete = new List<string>();
        if (DeleteStrategyType == Pop3DeleteStrategyType.AfterDays)
        {
            var minDate = DateTime.UtcNow.AddDays(-DeleteMessagesOlderThanDays);
            uidsToDelete = mailAccountDbContext.MailMessageSummaries.AsEnumerable().Where(m => m.UtcDate < minDate).Select(m => m.RemoteId).ToList();
        }
        else if (DeleteStrategyType == Pop3DeleteStrategyType.Always)
        {
            uidsToDelete = remoteUidsToInsert;
        }

        // From the highest position down, so a removal never shifts a position still to be deleted.
        foreach (var index in uidsToDelete.Where(uidToIndexMapping.ContainsKey).Select(uid => uidToIndexMapping[uid]).OrderByDescending(i => i))
        {
            connection.DeleteMessage(index, shutdownCancellationToken);
        }

        mailAccountDbContext.MailMessageSummaries.Delete(mailAccountDbContext.MailMessageSummaries.AsEnumerable().Where(m => uidsToDelete.Contains(m.RemoteId)).ToList());

        inboxFolder.LastSyncDateUtc = DateTime.UtcNow;
        folders.Update(inboxFolder);

        folderSynchronizationCompletedObserver.OnNext(new SpoolerFolderSynchronizationCompleted(inboxFolder.Id, previousSyncDate));

        return Task.CompletedTask;
    }
}

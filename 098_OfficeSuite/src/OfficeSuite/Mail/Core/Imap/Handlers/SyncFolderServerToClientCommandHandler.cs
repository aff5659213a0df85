using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MimeKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

/// <summary>
/// Brings one folder of the server into the account's store: messages gone from the server are removed, new ones are
/// stored with their parts and addresses and handed to the account's indexer, and the server's flags of the others
/// become their original flags.
/// </summary>
internal class SyncFolderServerToClientCommandHandler : FolderCommandHandlerBase<SyncFolderServerToClientCommand, ImapCommandExecutionContext>
{
    /// <summary>
    /// The flags that the server keeps; the keyword of Forwarded is read apart.
    /// </summary>
    internal const MailMessageFlags ServerFlags = MailMessageFlags.Seen | MailMessageFlags.Answered | MailMessageFlags.Flagged | MailMessageFlags.Deleted | MailMessageFlags.Draft;

    internal const string ForwardedKeyword = "$Forwarded";

    private readonly IMailAccountDbContext store;
    private readonly IObserver<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObserver;
    private readonly IMailAccountIndexer indexer;

    public SyncFolderServerToClientCommandHandler(IMailAccountDbContext store, IObserver<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObserver, IMailAccountIndexer indexer)
    {
        this.store = store;
        this.folderSynchronizationCompletedObserver = folderSynchronizationCompletedObserver;
        this.indexer = indexer;
    }

    public override Task ExecuteInternal(SyncFolderServerToClientCommand command, ImapCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var folder = store.Folders.Find((ulong)command.FolderId);
        var remoteFolder = context.ImapClient.GetFolder(folder.RemoteName, shutdownCancellationToken);
        if (!remoteFolder.IsOpen)
        {
            remoteFolder.Open(FolderAccess.ReadOnly, shutdownCancellationToken);
        }
        else
        {
            // The server tells an open folder of the messages that came since it was opened only when next asked.
            context.ImapClient.NoOp(shutdownCancellationToken);
        }

        // Another UIDVALIDITY means that the stored UIDs no longer name the server's messages.
        if (folder.UidValidity != remoteFolder.UidValidity)
        {
            store.MailMessageSummaries.DeleteAllMessageSummariesInFolder(folder.Id);
            folder.UidValidity = remoteFolder.UidValidity;
        }

        IList<IMessageSummary> remoteMessages = remoteFolder.Count == 0 ? new List<IMessageSummary>() : remoteFolder.Fetch(0, -1,
            MessageSummaryItems.UniqueId | MessageSummaryItems.Flags | MessageSummaryItems.Envelope | MessageSummaryItems.Size | MessageSummaryItems.InternalDate,
            shutdownCancellationToken);
        var cached = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, folder.Id).Where(m => m.RemoteId != null).ToDictionary(m => m.RemoteId);
        var remoteUids = new HashSet<string>(remoteMessages.Select(m => m.UniqueId.Id.ToString()));
        var deleted = cached.Values.Where(m => !remoteUids.Contains(m.RemoteId)).ToList();
        if (deleted.Count > 0)
        {
            store.MailMessageSummaries.Delete(deleted);
        }

        var added = new List<ulong>();
        foreach (var remote in remoteMessages)
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();
            var flags = (MailMessageFlags)(remote.Flags ?? MessageFlags.None) & ServerFlags;
            if (remote.Keywords != null && remote.Keywords.Contains(ForwardedKeyword))
            {
                flags |= MailMessageFlags.Forwarded;
            }

            if (cached.TryGetValue(remote.UniqueId.Id.ToString(), out var summary))
            {
                if (summary.OriginalFlags != flags)
                {
                    summary.OriginalFlags = flags;
                    store.MailMessageSummaries.Update(summary);
                }
                continue;
            }

            var envelope = remote.Envelope;
            summary = new MailMessageSummary
            {
                FolderId = folder.Id,
                RemoteFolderId = folder.Id,
                RemoteId = remote.UniqueId.Id.ToString(),
                Subject = envelope?.Subject,
                MessageId = envelope?.MessageId,
                InReplyTo = envelope?.InReplyTo,
                SenderCache = envelope?.From.ToString(),
                ToCache = envelope?.To.ToString(),
                UtcDate = (envelope?.Date ?? remote.InternalDate)?.UtcDateTime ?? DateTime.UtcNow,
                UtcDeliveryDate = remote.InternalDate?.UtcDateTime ?? DateTime.UtcNow,
                Size = remote.Size ?? 0,
                OriginalFlags = flags,
            };
            store.MailMessageSummaries.Insert(summary);
            var message = remoteFolder.GetMessage(remote.UniqueId, shutdownCancellationToken);
            SaveParts(summary, message);
            // Its senders and recipients, which the search index reads, as the POP3 sync stores them.
            foreach (var address in BaseEntityFactory.CreateMailMessageSummary(null, message, []).Addresses)
            {
                address.SummaryId = summary.Id;
                store.MailMessageAddresses.Insert(address);
            }
            added.Add(summary.Id);
        }

        // The account's indexer takes the new messages, with their parts, into the search index.
        indexer.WakeUp(added);

        // The spooler hands the completed sync on to the account, with the date before it: what came after is new. The
        // account raises it when the folder's write below releases the store.
        folderSynchronizationCompletedObserver.OnNext(new SpoolerFolderSynchronizationCompleted(folder.Id, folder.LastSyncDateUtc));
        folder.LastSyncDateUtc = DateTime.UtcNow;
        store.Folders.Update(folder);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Each leaf part of the message is stored with its encoded header and body.
    /// </summary>
    private void SaveParts(MailMessageSummary summary, MimeMessage message)
    {
        var index = 0;
        foreach (var part in message.BodyParts.OfType<MimePart>())
        {
            using var header = new MemoryStream();
            using var body = new MemoryStream();
            part.Headers.WriteTo(header);
            part.Content?.WriteTo(body);
            header.Position = 0;
            body.Position = 0;
            store.SavePartWithBodyAndHeader(new MailMessagePart
            {
                SummaryId = summary.Id,
                PartName = (++index).ToString(),
                ContentMediaType = part.ContentType.MediaType,
                ContentMediaSubType = part.ContentType.MediaSubtype,
                ContentCharset = part.ContentType.Charset,
                ContentTransferEncoding = part.Headers[HeaderId.ContentTransferEncoding],
                ContentId = part.ContentId,
                FileName = part.FileName,
            }, header, body);
        }
    }
}

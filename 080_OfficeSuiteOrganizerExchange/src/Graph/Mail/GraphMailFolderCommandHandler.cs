using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Core.Pop3;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Graph.Mail;

/// <summary>
/// A Microsoft 365 account's mail from the server, as the Exchange account's handlers bring it: the folder tree (the server's
/// folders kept with their parents, the well-known ones with their roles, the server's Outbox as the account's, a folder gone
/// from the server removed), a folder's messages (a new one downloaded whole, in MIME, and stored as the mail core stores a
/// downloaded message; the read and flagged state of a known one taken from the server; one gone from the server removed)
/// and a message's MIME for the reader.
/// </summary>
internal class GraphMailFolderCommandHandler(
    ILogger logger,
    GraphServiceClient client,
    Account account,
    IMailAccountDbContext store,
    IMailFolderStructure folderStructure,
    Pop3EntityFactory entityFactory,
    MailMessageUtils mailMessageUtils,
    MimeMessageUtils mimeMessageUtils)
    : ICommandHandler<SyncFolderTreeCommand, CommandExecutionContext>,
      ICommandHandler<SyncFolderServerToClientCommand, CommandExecutionContext>,
      ICommandHandler<OpenFolderCommand, CommandExecutionContext>,
      ICommandHandler<DownloadMessageCommand, CommandExecutionContext>
{
    private static readonly Dictionary<string, MailFolderAttributes> WellKnownFolders = new()
    {
        ["inbox"] = MailFolderAttributes.Inbox,
        ["sentitems"] = MailFolderAttributes.Sent,
        ["deleteditems"] = MailFolderAttributes.Trash,
        ["drafts"] = MailFolderAttributes.Drafts,
        ["junkemail"] = MailFolderAttributes.Junk,
        ["outbox"] = MailFolderAttributes.None,
    };

    public async Task Execute(SyncFolderTreeCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        folderStructure.EnsureLocalFolders();
        var roles = new Dictionary<string, string>();
        foreach (string wellKnownName in WellKnownFolders.Keys)
            roles[(await client.Me.MailFolders[wellKnownName].GetAsync(cancellationToken: gracefulCancellationToken)).Id] = wellKnownName;

        // The account's root, which the folder structure makes.
        Folder root = store.Folders.Find(FolderColumn.ParentFolderId, null).Single();

        var remoteIds = new HashSet<string>();
        var pending = new Queue<(MailFolder Remote, Folder Parent, string Path)>();
        foreach (MailFolder top in (await client.Me.MailFolders.GetAsync(r => r.QueryParameters.Top = 250, gracefulCancellationToken)).Value)
            pending.Enqueue((top, root, top.DisplayName));
        while (pending.Count > 0)
        {
            var (remote, parent, path) = pending.Dequeue();
            remoteIds.Add(remote.Id);
            Folder folder = store.Folders.Find(FolderColumn.RemoteId, remote.Id).FirstOrDefault() ?? new Folder { IsExpanded = roles.TryGetValue(remote.Id, out string role) && role == "inbox" };
            folder.Local = false;
            folder.Name = remote.DisplayName;
            folder.RemoteId = remote.Id;
            folder.RemoteName = path;
            folder.ParentFolderId = parent.Id;
            folder.IsNamespace = false;
            folder.ClearFolderFlags(FolderFlags.AllowDelete);
            if (roles.TryGetValue(remote.Id, out string wellKnownName))
            {
                folder.FolderAttributes = WellKnownFolders[wellKnownName];
                if (wellKnownName == "outbox")
                    folder.SetFolderFlags(FolderFlags.Outbox);
            }

            if (folder.IsNew)
                store.Folders.Insert(new[] { folder });
            else
                store.Folders.Update(new[] { folder });

            foreach (MailFolder child in (await client.Me.MailFolders[remote.Id].ChildFolders.GetAsync(r => r.QueryParameters.Top = 250, gracefulCancellationToken)).Value)
                pending.Enqueue((child, folder, path + "/" + child.DisplayName));
        }

        IReadOnlyList<Folder> all = store.Folders.AsEnumerable().ToList();
        var gone = all.Where(f => !f.Local && !string.IsNullOrEmpty(f.RemoteId) && !remoteIds.Contains(f.RemoteId)).ToList();
        for (int i = 0; i < gone.Count; i++)
            gone.AddRange(all.Where(f => f.ParentFolderId == gone[i].Id && !gone.Contains(f)));
        if (gone.Count > 0)
            store.Folders.Delete(gone);

        folderStructure.EnsureSpecialFolders();
    }

    public Task Execute(OpenFolderCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        => SynchronizeFolderAsync(command.FolderId, gracefulCancellationToken, shutdownCancellationToken);

    public Task Execute(SyncFolderServerToClientCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        => SynchronizeFolderAsync(command.FolderId, gracefulCancellationToken, shutdownCancellationToken);

    private async Task SynchronizeFolderAsync(int folderId, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        Folder folder = store.Folders.Find((ulong)folderId);
        if (folder is null || folder.Local || string.IsNullOrEmpty(folder.RemoteId))
            return;

        var remoteMessages = new List<Message>();
        var page = await client.Me.MailFolders[folder.RemoteId].Messages.GetAsync(r => r.QueryParameters.Top = 250, gracefulCancellationToken);
        while (page is not null)
        {
            remoteMessages.AddRange(page.Value);
            page = page.OdataNextLink is null ? null
                : await client.Me.MailFolders[folder.RemoteId].Messages.WithUrl(page.OdataNextLink).GetAsync(cancellationToken: gracefulCancellationToken);
        }

        Dictionary<string, MailMessageSummary> local = store.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteFolderId, folder.Id)
            .Where(m => !string.IsNullOrEmpty(m.RemoteId)).ToDictionary(m => m.RemoteId);
        Folder tempFolder = store.Folders.TempFolder;
        foreach (Message remote in remoteMessages)
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();
            MailMessageFlags flags = (remote.IsRead == true ? MailMessageFlags.Seen : MailMessageFlags.None)
                | (remote.Flag?.FlagStatus == FollowupFlagStatus.Flagged ? MailMessageFlags.Flagged : MailMessageFlags.None);
            if (local.TryGetValue(remote.Id, out MailMessageSummary known))
            {
                if (known.RemoteVersionId != remote.ChangeKey)
                {
                    known.OriginalFlags = (known.OriginalFlags & ~(MailMessageFlags.Seen | MailMessageFlags.Flagged)) | flags;
                    known.RemoteVersionId = remote.ChangeKey;
                    store.MailMessageSummaries.Update(known);
                }

                continue;
            }

            // A new message is stored in the temporary folder first, and shows in its folder once its parts are in.
            using var content = new MemoryStream();
            using (Stream download = await client.Me.Messages[remote.Id].Content.GetAsync(cancellationToken: gracefulCancellationToken))
                await download.CopyToAsync(content);
            content.Position = 0;
            using MimeMessage mimeMessage = MimeMessage.Load(content, shutdownCancellationToken);
            MailMessageSummary summary = entityFactory.CreateMailMessageSummary(account, tempFolder.Id, mimeMessage, remote.Id, (int)content.Length);
            summary.OriginalFlags = flags;
            summary.RemoteVersionId = remote.ChangeKey;
            mailMessageUtils.SaveCacheMessagesWithAddressesAndParts(new[] { summary }, shutdownCancellationToken);
            mailMessageUtils.SaveMessageParts(mimeMessageUtils.CreateMessagePartMetadatas(mimeMessage).ToList(), summary);
            summary.FolderId = folder.Id;
            summary.RemoteFolderId = folder.Id;
            store.MailMessageSummaries.Update(summary);
        }

        var remoteIds = new HashSet<string>(remoteMessages.Select(m => m.Id));
        var gone = local.Values.Where(m => !remoteIds.Contains(m.RemoteId)).ToArray();
        if (gone.Length > 0)
            store.MailMessageSummaries.Delete(gone);

        folder.LastSyncDateUtc = System.DateTime.UtcNow;
        store.Folders.Update(folder);
        logger.LogInfo($"{nameof(GraphMailFolderCommandHandler)}: folder {folder.Id} synchronized, {remoteMessages.Count} messages on the server");
    }

    public async Task Execute(DownloadMessageCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        MailMessageSummary summary = store.MailMessageSummaries.Find((ulong)command.MessageId);
        if (summary is null || string.IsNullOrEmpty(summary.RemoteId))
            return;
        if (File.Exists(command.FilePath))
            throw new IOException("File with name " + command.FilePath + " already exists");

        using Stream download = await client.Me.Messages[summary.RemoteId].Content.GetAsync(cancellationToken: gracefulCancellationToken);
        using FileStream output = File.OpenWrite(command.FilePath);
        await download.CopyToAsync(output);
    }
}

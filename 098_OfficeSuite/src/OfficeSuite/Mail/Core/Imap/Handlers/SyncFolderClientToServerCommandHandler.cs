using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

/// <summary>
/// Carries the flags set or cleared locally in one folder to the server; once there, they become the messages'
/// original flags and the local changes are cleared.
/// </summary>
internal class SyncFolderClientToServerCommandHandler : FolderCommandHandlerBase<SyncFolderClientToServerCommand, ImapCommandExecutionContext>
{
    private readonly IMailAccountDbContext store;

    public SyncFolderClientToServerCommandHandler(IMailAccountDbContext store)
    {
        this.store = store;
    }

    public override Task ExecuteInternal(SyncFolderClientToServerCommand command, ImapCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var folder = store.Folders.Find((ulong)command.FolderId);
        var modified = store.MailMessageSummaries.GetRemoteMessagesWithModifiedSetFlags(folder.Id)
            .Concat(store.MailMessageSummaries.GetRemoteMessagesWithModifiedClearFlags(folder.Id))
            .GroupBy(m => m.Id).Select(g => g.First()).ToList();
        if (modified.Count == 0)
        {
            return Task.CompletedTask;
        }

        var remoteFolder = context.ImapClient.GetFolder(folder.RemoteName, shutdownCancellationToken);
        if (!remoteFolder.IsOpen || remoteFolder.Access != FolderAccess.ReadWrite)
        {
            remoteFolder.Open(FolderAccess.ReadWrite, shutdownCancellationToken);
        }

        foreach (var summary in modified)
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();
            var uid = new UniqueId(uint.Parse(summary.RemoteId));
            var set = (MailMessageFlags)(summary.ModifiedFlagsBits & 0xFFFF);
            var clear = (MailMessageFlags)((uint)summary.ModifiedFlagsBits >> 16);
            Store(remoteFolder, uid, set, true, shutdownCancellationToken);
            Store(remoteFolder, uid, clear, false, shutdownCancellationToken);
            summary.OriginalFlags = MailMessageSummaryFlagsHelper.CalculateCombinedFlags(summary);
            summary.ModifiedFlagsBits = 0;
            store.MailMessageSummaries.Update(summary);
        }

        return Task.CompletedTask;
    }

    private static void Store(IMailFolder remoteFolder, UniqueId uid, MailMessageFlags flags, bool add, CancellationToken cancellationToken)
    {
        var serverFlags = (MessageFlags)(flags & SyncFolderServerToClientCommandHandler.ServerFlags);
        var keywords = new HashSet<string>();
        if (flags.HasFlag(MailMessageFlags.Forwarded))
        {
            keywords.Add(SyncFolderServerToClientCommandHandler.ForwardedKeyword);
        }

        if (serverFlags == MessageFlags.None && keywords.Count == 0)
        {
            return;
        }

        if (add)
        {
            remoteFolder.AddFlags(uid, serverFlags, keywords, true, cancellationToken);
        }
        else
        {
            remoteFolder.RemoveFlags(uid, serverFlags, keywords, true, cancellationToken);
        }
    }
}

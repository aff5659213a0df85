using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Storage.Data;

namespace OfficeSuite.Mail.Core.Imap.Handlers;

/// <summary>
/// Keeps the command's folder selected in IDLE until the server reports a change to it (new,
/// expunged or re-flagged messages, which the remote folder records as its pending operations) or
/// the session is cancelled; the spooler then runs its queue again.
/// </summary>
internal class IdleCommandHandler : FolderCommandHandlerBase<IdleCommand, ImapCommandExecutionContext>
{
    private readonly IMailAccountDbContext store;
    private readonly ImapFolderUtils imapFolderUtils;

    public IdleCommandHandler(IMailAccountDbContext store, ImapFolderUtils imapFolderUtils)
    {
        this.store = store;
        this.imapFolderUtils = imapFolderUtils;
    }

    public override Task ExecuteInternal(IdleCommand command, ImapCommandExecutionContext context,
        CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var folder = store.Folders.Find((ulong)command.FolderId);
        var remoteFolder = folder == null ? null : imapFolderUtils.GetRemoteFolder(context.ImapClient as ImapClient, folder, shutdownCancellationToken) as IRemoteFolder;
        if (remoteFolder == null)
        {
            return Task.CompletedTask;
        }

        if (!remoteFolder.IsOpen)
        {
            remoteFolder.Open(FolderAccess.ReadOnly, shutdownCancellationToken);
        }

        // A change already recorded ends the session before it starts.
        if (remoteFolder.Operations != FolderPendingOperations.None)
        {
            return Task.CompletedTask;
        }

        using (var done = CancellationTokenSource.CreateLinkedTokenSource(gracefulCancellationToken))
        {
            EventHandler<EventArgs> changed = (s, e) => done.Cancel();
            EventHandler<MessageEventArgs> expunged = (s, e) => done.Cancel();
            EventHandler<MessageFlagsChangedEventArgs> flagsChanged = (s, e) => done.Cancel();
            remoteFolder.CountChanged += changed;
            remoteFolder.MessageExpunged += expunged;
            remoteFolder.MessageFlagsChanged += flagsChanged;
            try
            {
                context.ImapClient.Idle(done.Token, shutdownCancellationToken);
            }
            finally
            {
                remoteFolder.CountChanged -= changed;
                remoteFolder.MessageExpunged -= expunged;
                remoteFolder.MessageFlagsChanged -= flagsChanged;
            }
        }

        gracefulCancellationToken.ThrowIfCancellationRequested();
        return Task.CompletedTask;
    }
}

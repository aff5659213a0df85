using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit.Net.Imap;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers;

/// <summary>
/// Carries a local rename or move of a folder to the server: the server folder at its old name goes under the
/// destination's server folder with the new name (a move keeps its name), and the folder records its new server
/// name. A change the server refuses is reported.
/// </summary>
internal class RenameOrMoveFolderCommandHandler : ICommandHandler<RenameOrMoveFolderCommand, ImapCommandExecutionContext>
{
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ImapFolderUtils imapFolderUtils;

    public RenameOrMoveFolderCommandHandler(IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
    {
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.imapFolderUtils = imapFolderUtils;
    }

    public Task Execute(RenameOrMoveFolderCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var operation = command.MailOperation;
        var folder = mailAccountDbContext.Folders.Find(operation.FolderId);
        // The store keeps the folder's old server name until the server has the change.
        var remoteFolder = imapFolderUtils.GetRemoteFolder(context.ImapClient as ImapClient, folder, shutdownCancellationToken);
        if (remoteFolder == null)
        {
            return Task.CompletedTask;
        }

        try
        {
            var parent = imapFolderUtils.GetRemoteParentFolder(context.ImapClient, operation.DestinationFolderId, shutdownCancellationToken);
            remoteFolder.Rename(parent, operation.Name ?? folder.Name, shutdownCancellationToken);
        }
        catch (ImapCommandException e)
        {
            var activity = operation.Name == null ? Activity.FolderMoveOperationFailed : Activity.FolderRenameOperationFailed;
            activityObserver.OnNext(new ActivityInfo(activity, ActivityType.Error, new[] { folder.RemoteName ?? "" }, e.Message ?? ""));
            return Task.CompletedTask;
        }

        folder.RemoteName = remoteFolder.FullName;
        mailAccountDbContext.Folders.Update(folder);
        return Task.CompletedTask;
    }
}

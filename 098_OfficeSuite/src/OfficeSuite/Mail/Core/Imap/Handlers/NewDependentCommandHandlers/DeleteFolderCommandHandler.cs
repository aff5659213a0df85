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
/// Deletes a folder deleted locally at the server, then its local record. A deletion the server refuses is reported
/// and the folder stays.
/// </summary>
internal class DeleteFolderCommandHandler : ICommandHandler<DeleteFolderCommand, ImapCommandExecutionContext>
{
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ImapFolderUtils imapFolderUtils;

    public DeleteFolderCommandHandler(IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
    {
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.imapFolderUtils = imapFolderUtils;
    }

    public Task Execute(DeleteFolderCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var folder = mailAccountDbContext.Folders.Find(command.MailOperation.FolderId);
        if (folder == null)
        {
            return Task.CompletedTask;
        }

        try
        {
            // A folder that never reached the server, or that is gone from it, only leaves the store.
            imapFolderUtils.GetRemoteFolder(context.ImapClient as ImapClient, folder, shutdownCancellationToken)?.Delete(shutdownCancellationToken);
        }
        catch (ImapCommandException e)
        {
            activityObserver.OnNext(new ActivityInfo(Activity.FolderDeleteOperationFailed, ActivityType.Error, new[] { folder.RemoteName ?? "" }, e.Message ?? ""));
            return Task.CompletedTask;
        }

        mailAccountDbContext.Folders.Delete(folder);
        return Task.CompletedTask;
    }
}

using System;
using System.Threading;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Imap.Handlers.NewDependentCommandHandlers;

/// <summary>
/// Creates a folder made locally at the server, under its parent's server folder (the account's top level where the
/// parent has none), and records the server's name for it. A folder the server refuses is reported and stays local.
/// </summary>
internal class CreateFolderCommandHandler : ICommandHandler<CreateFolderCommand, ImapCommandExecutionContext>
{
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly ImapFolderUtils imapFolderUtils;

    public CreateFolderCommandHandler(IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ImapFolderUtils imapFolderUtils)
    {
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.imapFolderUtils = imapFolderUtils;
    }

    public Task Execute(CreateFolderCommand command, ImapCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        var operation = command.MailOperation;
        var folder = mailAccountDbContext.Folders.Find(operation.FolderId);
        // A folder deleted locally before its creation reached the server has nothing left to create.
        if (folder == null)
        {
            return Task.CompletedTask;
        }

        var parent = imapFolderUtils.GetRemoteParentFolder(context.ImapClient, operation.DestinationFolderId, shutdownCancellationToken);
        try
        {
            folder.RemoteName = parent.Create(operation.Name, true, shutdownCancellationToken).FullName;
        }
        catch (ImapCommandException e)
        {
            activityObserver.OnNext(new ActivityInfo(Activity.FolderCreateOperationFailed, ActivityType.Error, new[] { operation.Name ?? "" }, e.Message ?? ""));
            return Task.CompletedTask;
        }

        folder.ClearFolderFlags(FolderFlags.FolderForCreate);
        mailAccountDbContext.Folders.Update(folder);
        return Task.CompletedTask;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Graph.Me.Messages.Item.Move;
using Microsoft.Graph.Models;
using Microsoft.Kiota.Abstractions;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Core.Smtp.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Enums;
using OfficeSuite.Organizer.Core.Sync;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;

namespace OfficeSuite.Organizer.Graph.Mail;

/// <summary>
/// A Microsoft 365 account's mail changes to the server, as the Exchange account's handlers make them: the queued moves
/// (a moved message takes the id that the server gives it in its new folder), then a folder's read and flagged states set or
/// cleared and its deleted messages deleted; and the outbox sent in MIME (the server keeps the copy in Sent Items). A change
/// that the server refuses is logged and dropped (a refused message stays in the outbox, marked failed); a refused token or
/// a lost connection ends the command, the change kept for the next try.
/// </summary>
internal class GraphMailChangesCommandHandler(
    ILogger logger,
    GraphServiceClient client,
    IMailAccountDbContext store,
    IMailOperations mailOperations,
    MailMessageUtils mailMessageUtils,
    IFailedOutboxMessagesService failedOutboxMessagesService,
    IObserver<MessageSentEventArgs> messageSentObserver)
    : ICommandHandler<SyncFolderClientToServerCommand, CommandExecutionContext>,
      ICommandHandler<ExecuteDependentQueueCommand, CommandExecutionContext>,
      ICommandHandler<SendOutboxMessagesCommand, CommandExecutionContext>
{
    public async Task Execute(SyncFolderClientToServerCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        await Execute(new ExecuteDependentQueueCommand(), context, gracefulCancellationToken, shutdownCancellationToken);

        Folder folder = store.MailMessageSummaries.DoesFolderHasPendingModifications((ulong)command.FolderId) ? store.Folders.Find((ulong)command.FolderId) : null;
        if (folder is null || folder.Local || folder.IsRoot || string.IsNullOrEmpty(folder.RemoteId))
            return;

        foreach (ulong id in store.MailMessageSummaries.GetRemoteMessagesWithModifiedSetFlags(folder.Id).Select(m => m.Id).ToList())
        {
            MailMessageSummary message = store.MailMessageSummaries.Find(id);
            var set = (MailMessageFlags)(message.ModifiedFlagsBits & 0xFFFF);
            if (set.HasFlag(MailMessageFlags.Deleted))
            {
                await ChangeAsync(() => client.Me.Messages[message.RemoteId].DeleteAsync(cancellationToken: gracefulCancellationToken));
                store.MailMessageSummaries.Delete(new[] { message });
                continue;
            }

            await PatchAsync(message, set, true, gracefulCancellationToken);
            message.UpdateWithSetFlags(set);
            store.MailMessageSummaries.Update(message);
        }

        foreach (ulong id in store.MailMessageSummaries.GetRemoteMessagesWithModifiedClearFlags(folder.Id).Select(m => m.Id).ToList())
        {
            MailMessageSummary message = store.MailMessageSummaries.Find(id);
            var cleared = (MailMessageFlags)(message.ModifiedFlagsBits >>> 16);
            await PatchAsync(message, cleared, false, gracefulCancellationToken);
            message.UpdateWithClearFlags(cleared);
            store.MailMessageSummaries.Update(message);
        }
    }

    /// <summary>
    /// Graph holds a message's read and flagged states; its other flags stay in the store only.
    /// </summary>
    private Task PatchAsync(MailMessageSummary message, MailMessageFlags flags, bool value, CancellationToken cancellationToken)
    {
        if ((flags & (MailMessageFlags.Seen | MailMessageFlags.Flagged)) == 0)
            return Task.CompletedTask;
        var change = new Message();
        if (flags.HasFlag(MailMessageFlags.Seen))
            change.IsRead = value;
        if (flags.HasFlag(MailMessageFlags.Flagged))
            change.Flag = new FollowupFlag { FlagStatus = value ? FollowupFlagStatus.Flagged : FollowupFlagStatus.NotFlagged };
        return ChangeAsync(() => client.Me.Messages[message.RemoteId].PatchAsync(change, cancellationToken: cancellationToken));
    }

    private async Task<bool> ChangeAsync(Func<Task> change)
    {
        try
        {
            await change();
            return true;
        }
        catch (ApiException e)
        {
            logger.LogWarn($"{nameof(GraphMailChangesCommandHandler)}: the server refused a change ({e.ResponseStatusCode}): {e.Message}");
            return false;
        }
    }

    public async Task Execute(ExecuteDependentQueueCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        MailOperation operation;
        while (!gracefulCancellationToken.IsCancellationRequested && (operation = mailOperations.Peek()) is not null)
        {
            if (operation.OperationType == OperationTypes.MessageMove)
                await MoveAsync(operation, gracefulCancellationToken);
            else
                logger.LogWarn($"{nameof(GraphMailChangesCommandHandler)}: {operation.OperationType} is not made on the server of a Microsoft 365 account");
            mailOperations.Remove(operation);
        }

        if (mailOperations.Peek() is null)
            store.MailMessageSummaries.ResetMessageFolderIdsToRemote();
    }

    private async Task MoveAsync(MailOperation operation, CancellationToken cancellationToken)
    {
        Folder destination = store.Folders.Find(operation.DestinationFolderId!.Value);
        List<ulong> ids = operation.MessageIds.Split('|').Select(ulong.Parse).ToList();
        foreach (MailMessageSummary message in store.MailMessageSummaries.FindRemoteMessagesInFolder(operation.SourceFolderId!.Value, ids))
        {
            Message moved = null;
            if (destination is not null && await ChangeAsync(async () => moved = await client.Me.Messages[message.RemoteId].Move.PostAsync(
                    new MovePostRequestBody { DestinationId = destination.RemoteId }, cancellationToken: cancellationToken)))
            {
                message.RemoteId = moved.Id;
                message.RemoteVersionId = moved.ChangeKey;
                message.RemoteFolderId = destination.Id;
            }
            else
            {
                message.FolderId = message.RemoteFolderId;
            }

            store.MailMessageSummaries.Update(message);
        }
    }

    public async Task Execute(SendOutboxMessagesCommand command, CommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        Folder outbox = store.Folders.AsEnumerable().SingleOrDefault(f => f.IsOutbox());
        if (outbox is null)
        {
            logger.LogError($"{nameof(GraphMailChangesCommandHandler)}: Outbox folder missing.");
            return;
        }

        IReadOnlyList<ulong> failed = failedOutboxMessagesService.GetAllFailedOutboxMessageIds().ToList();
        foreach (MailMessageSummary message in store.MailMessageSummaries.GetMessagesByFolderAndNotIn(outbox.Id, failed).Where(m => !m.CombinedFlags.HasFlag(MailMessageFlags.Deleted)))
        {
            gracefulCancellationToken.ThrowIfCancellationRequested();
            string content;
            using (Stream mime = mailMessageUtils.BuildMimeMessageStream(message.Id))
            using (var buffer = new MemoryStream())
            {
                mime.CopyTo(buffer);
                content = Convert.ToBase64String(buffer.ToArray());
            }

            // Graph takes a message to send in MIME as base64 text.
            var request = new RequestInformation(Method.POST, "{+baseurl}/me/sendMail", new Dictionary<string, object>());
            request.SetStreamContent(new MemoryStream(Encoding.ASCII.GetBytes(content)), "text/plain");
            if (await ChangeAsync(() => client.RequestAdapter.SendNoContentAsync(request, cancellationToken: gracefulCancellationToken)))
            {
                store.MailMessageSummaries.Delete(new[] { message });
                messageSentObserver.OnNext(new MessageSentEventArgs(message.Id));
            }
            else
            {
                failedOutboxMessagesService.AddFailedOutboxMessageId(message.Id);
            }
        }
    }
}

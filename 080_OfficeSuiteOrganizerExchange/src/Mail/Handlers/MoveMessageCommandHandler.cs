/*
 * Carries out one queued move operation on Exchange. It moves the operation's messages from the
 * source folder to the destination folder and updates each local summary as it goes. The
 * operation's message IDs are local IDs joined with '|'. Only the ones that
 * FindRemoteMessagesInFolder returns for the source folder are processed. After each successful
 * move, that ID is dropped from the operation's stored list. A failed message has its FolderId set
 * back to the source folder. Any other error resets every message still listed back to the source
 * folder, clears both folders' RemoteVersionId and rethrows. Spooler-handled exceptions are
 * rethrown without any reset.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using LoggerExtensions = OfficeSuite.Organizer.Exchange.Extensions.LoggerExtensions;
using ServiceExceptionHelper = OfficeSuite.Organizer.Exchange.Helpers.ServiceExceptionHelper;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class MoveMessageCommandHandler(ILogger logger, IObserver<ActivityInfo> activityObserver, IMailAccountDbContext mailAccountDbContext, ITelemetry telemetry)
    : ICommandHandler<MoveMessageCommand, ExchangeCommandExecutionContext>
{
    public Task Execute(MoveMessageCommand command, ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
    {
        // For example, "12|15|15" gives {12, 15}. ulong.Parse throws on an empty or non-numeric
        // part.
        var operationMessageIds = command.MailOperation.MessageIds.Split('|').Select(x => ulong.Parse(x))
            .ToHashSet();

        var localMessagesToMove = mailAccountDbContext.MailMessageSummaries.FindRemoteMessagesInFolder(command.MailOperation.SourceFolderId!.Value, operationMessageIds.ToList());
        // With no matching local rows, or with either folder row missing below, nothing is sent to
        // the server and the task simply completes.
        if (localMessagesToMove.Count > 0)
        {
            var destinationFolder = mailAccountDbContext.Folders.Find(command.MailOperation.DestinationFolderId!.Value);
            var sourceFolder = mailAccountDbContext.Folders.Find(command.MailOperation.SourceFolderId!.Value);
            if (destinationFolder != null && sourceFolder != null)
            {
                try
                {
                    // Both folders are bound before any move, so a missing folder on the server
                    // throws into the outer catch, which resets the messages and the folder
                    // cursors.
                    var destinationFolderOnRemote = Microsoft.Exchange.WebServices.Data.Folder
                        .Bind(context.ExchangeService, new FolderId(destinationFolder.RemoteId), gracefulCancellationToken);
                    var sourceFolderOnRemote = Microsoft.Exchange.WebServices.Data.Folder
                        .Bind(context.ExchangeService, new FolderId(sourceFolder.RemoteId), gracefulCancellationToken);

                    if (destinationFolderOnRemote != null && sourceFolderOnRemote != null)
                    {
                        logger.LogInfo(
                            $"MoveMessageCommand: Running OperationId={command.MailOperation.Id}, moving {localMessagesToMove.Count} messages...");

                        // Only the first message is checked against the destination by Internet
                        // message ID. If it already has a single untracked copy there, that copy
                        // is adopted and the loop starts at index 1. For example, with 5 messages
                        // the loop then moves indices 1 to 4.
                        int localMessagesMatchedByInternetMessageId = 0;
                        if (ExchangeMailCommandHandlerHelper.CheckIfMessageIdAlreadyPresentOnServerButNotInLocalCache(
                                context.ExchangeService, mailAccountDbContext,
                                localMessagesToMove[localMessagesMatchedByInternetMessageId].MessageId,
                                destinationFolder.Id,
                                destinationFolder.RemoteId, out var newUniqueId, gracefulCancellationToken))
                        {
                            UpdateMovedMessage(localMessagesToMove[localMessagesMatchedByInternetMessageId],
                                newUniqueId!, destinationFolder.Id,
                                command.MailOperation, operationMessageIds);

                            localMessagesMatchedByInternetMessageId++;
                        }

                        for (var i = localMessagesMatchedByInternetMessageId; i < localMessagesToMove.Count; i++)
                        {
                            // Cancellation is checked before each message. The exception thrown
                            // here reaches the outer handlers, so remaining messages are reset
                            // unless it counts as spooler-handled.
                            gracefulCancellationToken.ThrowIfCancellationRequested();

                            shutdownCancellationToken.ThrowIfCancellationRequested();

                            var messageToMove = localMessagesToMove[i];
                            try
                            {
                                // Moves one item per call and reads the single result at index 0.
                                // The call uses the shutdown token, so a graceful stop waits for
                                // an in-flight move to finish.
                                var moveCopyResult = context.ExchangeService.MoveItems(
                                    new[] { new ItemId(messageToMove.RemoteId) },
                                    new FolderId(destinationFolder.RemoteId), shutdownCancellationToken)[0];
                                if (moveCopyResult.Result == ServiceResult.Success)
                                {
                                    // The server reports an ID for the moved item, and that ID
                                    // replaces the stored RemoteId.
                                    UpdateMovedMessage(messageToMove, moveCopyResult.Item!.Id!.UniqueId,
                                        destinationFolder.Id, command.MailOperation, operationMessageIds);
                                }
                                else
                                {
                                    logger.LogInfo(
                                        $"MoveMessageCommand: Moving message {messageToMove.Id} failed: {moveCopyResult.ErrorCode} {moveCopyResult.ErrorMessage}");
                                    activityObserver.OnNext(new ActivityInfo(Activity.MessageMoveOperationFailed, ActivityType.Error,
                                        [sourceFolder?.RemoteName ?? "", destinationFolder?.RemoteName ?? ""], moveCopyResult.ErrorMessage));

                                    // The ID stays in the operation's list, so the stored
                                    // MessageIds string still names this message.
                                    messageToMove.FolderId = sourceFolder.Id;
                                    mailAccountDbContext.MailMessageSummaries.Update(messageToMove);
                                }
                            }

                            catch (Exception exception) when (ServiceExceptionHelper.IsSpoolerHandledException(exception))
                            {
                                throw;
                            }
                            catch (ServiceResponseException ex)
                            {
                                logger.LogServiceResponseException(ex);
                                telemetry.SendServiceResponseException(ex);
                                activityObserver.OnNext(new ActivityInfo(Activity.MessageMoveOperationFailed, ActivityType.Error,
                                    [sourceFolder?.RemoteName ?? "", destinationFolder?.RemoteName ?? ""], ex.Message));

                                messageToMove.FolderId = sourceFolder.Id;
                                mailAccountDbContext.MailMessageSummaries.Update(messageToMove);
                            }

                        }

                        logger.LogInfo("MoveMessageCommand: Move messages finished.");
                    }
                }
                catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                {
                    throw;
                }
                catch (Exception)
                {
                    //resetting the source folder of the moved messages
                    ResetMovedMessages(command.MailOperation.SourceFolderId.Value, operationMessageIds);

                    //resetting cursors on both folders so next sync the messages are resynced
                    logger.LogInfo("MoveMessageCommand: Resetting ContentVersionId for both source and destination.");
                    sourceFolder.RemoteVersionId = null;
                    destinationFolder.RemoteVersionId = null;
                    mailAccountDbContext.Folders.Update([sourceFolder, destinationFolder]);

                    throw;
                }

            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Sets FolderId to the source folder for every summary whose ID is listed and saves them in
    /// one transaction. IDs with no row are simply not found.
    /// </summary>
    private void ResetMovedMessages(ulong sourceFolderId, HashSet<ulong> messageIds)
    {
        using var transaction = mailAccountDbContext.BeginTransaction();

        var messagesToResetFolder =
            mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, messageIds.ToList());

        foreach (var message in messagesToResetFolder)
        {
            message.FolderId = sourceFolderId;
        }


        mailAccountDbContext.MailMessageSummaries.Update(messagesToResetFolder);

        transaction.Commit();
    }

    /// <summary>
    /// Also removes the message's ID from the shared set used by ResetMovedMessages, then writes
    /// the shortened list back into the operation. The summary and the operation are saved in one
    /// transaction, so a later run of the same operation skips this message.
    /// </summary>
    private void UpdateMovedMessage(MailMessageSummary movedMessage, string newUniqueId, ulong destinationFolderId, MailOperation mailOperation, HashSet<ulong> operationMessageIds)
    {
        movedMessage.RemoteId = newUniqueId;

        //we have to update folderId so event is being raised when the sync is performed.
        movedMessage.RemoteFolderId = destinationFolderId;

        operationMessageIds.Remove(movedMessage.Id);
        mailOperation.MessageIds = string.Join("|", operationMessageIds);

        using var transaction = mailAccountDbContext.BeginTransaction();
        mailAccountDbContext.MailMessageSummaries.Update(movedMessage);
        mailAccountDbContext.MailOperations.Update(mailOperation);
        transaction.Commit();
    }
}

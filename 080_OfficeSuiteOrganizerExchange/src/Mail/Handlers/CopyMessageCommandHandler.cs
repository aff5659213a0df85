/*
 * Carries out a queued copy of mail messages into another Exchange folder and brings the local
 * cache up to date. The operation's pipe-separated ids name local placeholder summaries whose
 * CopyOf points at a source message. Each remote source message found for them is copied into the
 * destination folder in its own request. After each success, UpdateCopiedMessage stores the new
 * server id and removes the id from the operation in one transaction, so a rerun sees only
 * unfinished ids. A per-item service error deletes that placeholder, and any other non-spooler
 * failure clears both folders' RemoteVersionId and rethrows.
 */
using Microsoft.Exchange.WebServices.Data;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Commands;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using System.Collections.Generic;
using Activity = OfficeSuite.Organizer.Core.Enums.Activity;
using Task = System.Threading.Tasks.Task;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers;

internal class CopyMessageCommandHandler : ICommandHandler<CopyMessageCommand, ExchangeCommandExecutionContext>
{
    private readonly ILogger logger;
    private readonly IObserver<ActivityInfo> activityObserver;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly QuareFen.Telemetry.ITelemetry telemetry;

    public CopyMessageCommandHandler(
        ILogger logger,
        IObserver<ActivityInfo> activityObserver,
        IMailAccountDbContext mailAccountDbContext,
        QuareFen.Telemetry.ITelemetry telemetry
    )
    {
        this.logger = logger;
        this.activityObserver = activityObserver;
        this.mailAccountDbContext = mailAccountDbContext;
        this.telemetry = telemetry;
    }

    public Task Execute(
        CopyMessageCommand command,
        ExchangeCommandExecutionContext context,
        CancellationToken gracefulCancellationToken,
        CancellationToken shutdownCancellationToken
    )
    {
        // Turns the id list into a set, e.g. "12|15|12" gives {12, 15}; a segment that is not a
        // number makes ulong.Parse throw FormatException. UpdateCopiedMessage later trims this
        // same set.
        var messagesToCopy = command.MailOperation.MessageIds.Split('|').Select(x => ulong.Parse(x)).ToHashSet();
        // Keeps only placeholders that still carry CopyOf, keyed by source message id. Finished
        // ones have had CopyOf cleared, so they drop out here. Two placeholders sharing a CopyOf
        // would make ToDictionary throw.
        var destinationCacheMessages = this.mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, messagesToCopy.ToList())
            .Where(x => x.CopyOf.HasValue)
            .ToDictionary(x => x.CopyOf.Value, x => x);
        var sourceCacheMessageIds = destinationCacheMessages.Keys.ToList();
        // The loop looks up each result's Id in destinationCacheMessages, so every returned
        // message must be the source of one of those placeholders.
        var remoteMessagesToCopy = this.mailAccountDbContext.MailMessageSummaries.FindRemoteMessagesIn(sourceCacheMessageIds);

        // With no placeholders or no remote sources the method does nothing. This test also
        // guarantees that index 0 exists for the first-message check below.
        if (destinationCacheMessages.Count > 0 && remoteMessagesToCopy.Count > 0)
        {
            var sourceFolder = this.mailAccountDbContext.Folders.Find((ulong)command.MailOperation.SourceFolderId!);
            var destinationFolder = this.mailAccountDbContext.Folders.Find((ulong)command.MailOperation.DestinationFolderId!);

            if (sourceFolder is not null && destinationFolder is not null)
            {
                Microsoft.Exchange.WebServices.Data.Folder? sourceRemoteFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(context.ExchangeService, new FolderId(sourceFolder.RemoteId), gracefulCancellationToken);

                Microsoft.Exchange.WebServices.Data.Folder? destinationRemoteFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(context.ExchangeService, new FolderId(destinationFolder.RemoteId), gracefulCancellationToken);

                if (sourceRemoteFolder is not null && destinationRemoteFolder is not null)
                {
                    try
                    {

                        this.logger.LogInfo($"CopyMessageCommand: Running OperationId={command.MailOperation.Id}, copying {remoteMessagesToCopy.Count} messages...");

                        int i = 0;
                        // Only the first message is checked for a copy with the placeholder's
                        // MessageId that already sits in the destination folder on the server but
                        // not in the cache. If one is found, its unique id is adopted and the loop
                        // starts at 1, so that message is not copied a second time.
                        if (ExchangeMailCommandHandlerHelper.CheckIfMessageIdAlreadyPresentOnServerButNotInLocalCache(context.ExchangeService, this.mailAccountDbContext, destinationCacheMessages[remoteMessagesToCopy[i].Id].MessageId, destinationFolder.Id, destinationFolder.RemoteId, out string newUniqueId, gracefulCancellationToken))
                        {
                            this.UpdateCopiedMessage(destinationCacheMessages[remoteMessagesToCopy[i].Id], newUniqueId, destinationFolder.Id, command.MailOperation, messagesToCopy);

                            i++;
                        }

                        for (; i < remoteMessagesToCopy.Count; i++)
                        {
                            // Cancellation is checked between items, and items already done were
                            // committed by UpdateCopiedMessage, so a stop does not undo them.
                            gracefulCancellationToken.ThrowIfCancellationRequested();
                            shutdownCancellationToken.ThrowIfCancellationRequested();

                            var remoteMessageToCopy = remoteMessagesToCopy[i];
                            var destinationCacheMessage = destinationCacheMessages[remoteMessagesToCopy[i].Id];

                            try
                            {
                                // Copies one item per request and reads the single response. A
                                // result other than Success leaves the placeholder and its id
                                // untouched.
                                Microsoft.Exchange.WebServices.Data.MoveCopyItemResponse response = context.ExchangeService.CopyItems(
                                    new ItemId[] { new(remoteMessageToCopy.RemoteId) },
                                    new FolderId(destinationFolder.RemoteId),
                                    shutdownCancellationToken
                                )[0];

                                if (response.Result == Microsoft.Exchange.WebServices.Data.ServiceResult.Success)
                                {
                                    this.UpdateCopiedMessage(destinationCacheMessage, response.Item.Id.UniqueId, destinationFolder.Id, command.MailOperation, messagesToCopy);

                                }

                            }
                            catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                            {
                                throw;
                            }
                            catch (ServiceResponseException ex)
                            {
                                // A service error fails only this item: it is logged and sent to
                                // telemetry, an error activity names both folders, the placeholder
                                // is deleted and the loop continues. The id stays in the
                                // operation's MessageIds.
                                this.logger.LogServiceResponseException(ex);
                                this.telemetry.SendServiceResponseException(ex, nameof(Execute));

                                this.activityObserver.OnNext(new ActivityInfo(Activity.MessageCopyOperationFailed, ActivityType.Error, [sourceFolder?.RemoteName ?? "", destinationFolder?.RemoteName ?? ""], ex.Message ?? ""));

                                this.mailAccountDbContext.MailMessageSummaries.Delete(destinationCacheMessage);

                            }
                        }
                        this.logger.LogInfo("CopyMessageCommand: Copy messages finished.");
                    }
                    catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        // Any other failure stops the remaining copies, clears the stored remote
                        // version of both folders, saves them and rethrows.
                        this.logger.LogInfo("CopyMessageCommand: Resetting ContentVersionId for both source and destination.");
                        sourceFolder.RemoteVersionId = null;
                        destinationFolder.RemoteVersionId = null;
                        this.mailAccountDbContext.Folders.Update([sourceFolder, destinationFolder]);
                        throw;
                    }
                }
            }
        }

        return Task.CompletedTask;

    }

    /// <summary>
    /// Turns a placeholder into an ordinary copy of a server message: Append and CopyOf are
    /// cleared, RemoteId takes the new server id and RemoteFolderId the local destination folder
    /// id. The shared id set loses this id, e.g. {12, 15} after copying 12 becomes "15". Both
    /// records are saved in one transaction, so they are committed together.
    /// </summary>
    private void UpdateCopiedMessage(MailMessageSummary copiedMessage, string newUniqueId, ulong destinationFolderId, MailOperation mailOperation, HashSet<ulong> operationMessageIds)
    {
        copiedMessage.Append = false;
        copiedMessage.RemoteId = newUniqueId;
        copiedMessage.CopyOf = null;
        copiedMessage.RemoteFolderId = destinationFolderId;

        operationMessageIds.Remove(copiedMessage.Id);
        mailOperation.MessageIds = String.Join("|", operationMessageIds);

        using (var transaction = this.mailAccountDbContext.BeginTransaction())
        {
            this.mailAccountDbContext.MailMessageSummaries.Update(copiedMessage);
            this.mailAccountDbContext.MailOperations.Update(mailOperation);
            transaction.Commit();
        }
    }
}

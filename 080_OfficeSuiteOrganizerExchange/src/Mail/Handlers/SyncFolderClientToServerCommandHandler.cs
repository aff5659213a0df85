/*
 * Pushes locally made mail changes for one cached folder up to an Exchange server through EWS.
 * Execute first drains the dependent command queue, then works only on a folder that has pending
 * modifications, a RemoteId, and is neither the root nor local-only. It uploads messages waiting
 * to be appended before replaying flag changes, and it turns set or clear flags that Exchange
 * cannot express into local-only updates or hard deletes. Every server call is followed by
 * matching writes to the mail account database, and local-only messages for the folder are removed
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Exchange.Extensions;
using OfficeSuite.Organizer.Exchange.Helpers;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using QuareFen.Telemetry;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;
using ExchangeFolder = Microsoft.Exchange.WebServices.Data.Folder;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers
{
    internal partial class SyncFolderClientToServerCommandHandler : ICommandHandler<SyncFolderClientToServerCommand, Exchange.Dispatching.ExchangeCommandExecutionContext>
    {
        /// <summary>
        /// Receives an Error ActivityInfo whenever a delete, flag or append request fails, carrying
        /// the folder path or name and the server message.
        /// </summary>
        private readonly IObserver<ActivityInfo> activityObserver;
        private readonly ILogger logger;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly MailMessageUtils mailMessageUtils;
        /// <summary>
        /// Invoked at the start of every Execute call to get the handler that drains the dependent
        /// queue.
        /// </summary>
        private readonly Func<ExecuteDependentQueueCommandHandler> executeDependentQueueCommandHandlerFactory;
        private readonly ITelemetry telemetry;

        public SyncFolderClientToServerCommandHandler(IObserver<ActivityInfo> activityObserver, 
            ILogger logger, 
            IMailAccountDbContext mailAccountDbContext, 
            MailMessageUtils mailMessageUtils, 
            Func<ExecuteDependentQueueCommandHandler> executeDependentQueueCommandHandlerFactory, 
            ITelemetry telemetry)
        {
            this.activityObserver = activityObserver;
            this.logger = logger;
            this.mailAccountDbContext = mailAccountDbContext;
            this.mailMessageUtils = mailMessageUtils;
            this.executeDependentQueueCommandHandlerFactory = executeDependentQueueCommandHandlerFactory;
            this.telemetry = telemetry;
        }

        /// <summary>
        /// Returns without touching the server when the folder has no pending modifications,
        /// because cacheFolder then stays null and the guard below fails.
        /// </summary>
        public async Task Execute(SyncFolderClientToServerCommand command, Exchange.Dispatching.ExchangeCommandExecutionContext context, CancellationToken gracefulCancellationToken, CancellationToken shutdownCancellationToken)
        {
            // The dependent queue is awaited in full before any folder state is read, so work
            // queued ahead of this sync lands first.
            await executeDependentQueueCommandHandlerFactory().Execute(new ExecuteDependentQueueCommand(), context, gracefulCancellationToken, shutdownCancellationToken);

            Folder? cacheFolder = null;
            // The folder row is looked up only when the summaries report pending modifications for
            // this folder.
            if (mailAccountDbContext.MailMessageSummaries.DoesFolderHasPendingModifications((ulong)command.FolderId))
            {
                cacheFolder = mailAccountDbContext.Folders.Find((ulong)command.FolderId);
            }

            // Folders with an empty RemoteId, the root folder and local-only folders are skipped,
            // since none has a server counterpart to bind to.
            if (cacheFolder is not null && !string.IsNullOrEmpty(cacheFolder.RemoteId) && !cacheFolder.IsRoot && !cacheFolder.Local)
            {
                logger.LogInfo($"Executing client -> server synchronization for cache folder {cacheFolder?.Name}. Dirty = true");
                // Binds with the mail folder property set so the later GetRemotePath call and
                // remoteFolder.Id are available to the sync helpers.
                ExchangeFolder? remoteFolder = ExchangeFolder.Bind(context.ExchangeService, new FolderId(cacheFolder.RemoteId), ExchangeHelper.MailFolderPropertySet, gracefulCancellationToken);

                if (remoteFolder is not null)
                {
                    SyncMessagesClientToServer(context.ExchangeService, cacheFolder, remoteFolder, gracefulCancellationToken, shutdownCancellationToken);
                }

                // Runs after the sync attempt whether or not a remote folder was bound, clearing
                // the folder's local-only message rows.
                DeleteLocalMessages(cacheFolder.Id);
            }
        }

        /// <summary>
        /// Appends run before flags, so messages uploaded here already carry a RemoteId when the
        /// flag pass builds ItemIds from it.
        /// </summary>
        private void SyncMessagesClientToServer(ExchangeService exchangeService, Folder cacheFolder, ExchangeFolder remoteFolder, CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            ExecuteAppendCommands(exchangeService, remoteFolder, cacheFolder, gracefulToken, shutdownToken);
            ExecuteFlagCommands(exchangeService, remoteFolder, cacheFolder, gracefulToken);
        }

        /// <summary>
        /// Hard-deletes the given messages on the server and then removes their summary rows, chunk
        /// by chunk.
        /// </summary>
        private void ExecuteDeleteCommands(ExchangeService exchangeService, IEnumerable<MailMessageSummary> messages, ExchangeFolder remoteFolder, CancellationToken gracefulToken)
        {
            // Chunks of 100 bound each request size; 250 messages produce calls of 100, 100 and
            // 50.
            foreach (MailMessageSummary[] chunk in messages.Chunk(100))
            {
                try
                {
                    exchangeService.DeleteItems(chunk.Select(x => new ItemId(x.RemoteId)), DeleteMode.HardDelete, null, null, gracefulToken);
                    // Local rows are removed only after the server call returns, so a failed chunk
                    // keeps its rows.
                    mailAccountDbContext.MailMessageSummaries.Delete(chunk.ToArray());
                }
                catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                {
                    // Exception filters are evaluated before later catch clauses, so an exception
                    // accepted by IsSpoolerHandledException propagates to the caller even if it is
                    // also a ServiceResponseException.
                    throw;
                }
                catch (ServiceResponseException ex)
                {
                    // A ServiceResponseException is reported and the loop moves on to the next
                    // chunk; that chunk's rows stay in the database.
                    logger.LogServiceResponseException(ex);
                    telemetry.SendServiceResponseException(ex, nameof(ExecuteDeleteCommands));
                    activityObserver.OnNext(new ActivityInfo(
                        Organizer.Core.Enums.Activity.MessageExpungeFailed,
                        Organizer.Core.Enums.ActivityType.Error,
                        [remoteFolder?.GetRemotePath() ?? ""],
                        ex.Message ?? string.Empty)
                    );
                }
            }
        }

        /// <summary>
        /// Replays flag additions and removals recorded in each message's ModifiedFlagsBits, one
        /// server batch per distinct flag combination.
        /// </summary>
        private void ExecuteFlagCommands(ExchangeService exchangeService, ExchangeFolder remoteFolder, Folder cacheFolder, CancellationToken gracefulToken)
        {
            IGrouping<int, MailMessageSummary>[] messagesWithSetFlags;
            IGrouping<int, MailMessageSummary>[] messagesWithClearFlags;

            // Both queries run under one transaction and are materialized into arrays, so the
            // later loops do not go back to the database while the server calls run.
            using (mailAccountDbContext.BeginTransaction())
            {
                // The low 16 bits hold flags to set; with ModifiedFlagsBits 0x00020001 this groups
                // the message under key 0x0001.
                messagesWithSetFlags = [.. mailAccountDbContext.MailMessageSummaries.GetRemoteMessagesWithModifiedSetFlags(cacheFolder.Id).GroupBy(m => m.ModifiedFlagsBits & 0xFFFF)];
                // The high 16 bits hold flags to clear; the same 0x00020001 groups under key
                // 0x00020000.
                messagesWithClearFlags = [.. mailAccountDbContext.MailMessageSummaries.GetRemoteMessagesWithModifiedClearFlags(cacheFolder.Id).GroupBy(m => m.ModifiedFlagsBits & unchecked((int)0xFFFF0000))];
            }

            foreach (var messages in messagesWithSetFlags)
            {
                // GetExchangeFlags splits the requested flags into a part Exchange can store and a
                // list of unsupportedFlags handled below.
                var exchangeFlags = ExchangeFlagsHelper.GetExchangeFlags((MailMessageFlags)(messages.Key & 0xFFFF));

                // When nothing maps to Exchange the server round trip is skipped and only the
                // unsupported flags are processed.
                if (exchangeFlags.flag != MailMessageFlags.None)
                {
                    try
                    {
                        // Only item ids are loaded; items whose bind reports an error are dropped
                        // instead of failing the batch.
                        var readMessages = exchangeService.BindToItems(messages.Select(m => new ItemId(m.RemoteId)), BasePropertySet.IdOnly, gracefulToken)
                            .Where(i => i.ErrorCode == ServiceError.NoError).ToList();

                        if (readMessages.Any())
                        {
                            for (int i = 0; i < readMessages.Count; i++)
                            {
                                (readMessages[i].Item as EmailMessage).SetFlags(exchangeFlags.flag);
                            }

                            //We should send the request only when there is a change in a message status
                            if (readMessages.Any(i => i.Item.IsDirty))
                            {
                                // Only items whose SetFlags call changed them are sent,
                                // overwriting server values and saving without sending mail.
                                exchangeService.UpdateItems(readMessages.Where(x => x.Item.IsDirty)
                                        .Select(x => x.Item), remoteFolder.Id, ConflictResolutionMode.AlwaysOverwrite, MessageDisposition.SaveOnly, null, gracefulToken);
                            }
                        }

                        //Update messages in db
                        //Keep it outside "if (readMessages.Any())", so the message wouldn't be stuck with an wrong flag
                        UpdateMessagesWithSetFlagsAndSave([.. messages.Select(m => m.Id)], exchangeFlags.flag);
                    }
                    catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                    {
                        throw;
                    }
                    catch (ServiceResponseException ex)
                    {
                        logger.LogServiceResponseException(ex);
                        telemetry.SendServiceResponseException(ex, nameof(ExecuteFlagCommands));
                        activityObserver.OnNext(new ActivityInfo(Core.Enums.Activity.FlagsAddFailed, Core.Enums.ActivityType.Error, [cacheFolder?.RemoteName ?? ""], ex.Message ?? string.Empty));
                    }
                }

                // Unsupported flags never reach the server as flags; Deleted becomes a hard delete
                // of the whole group and any other flag is recorded locally only.
                foreach (MailMessageFlags flag in exchangeFlags.unsupportedFlags)
                {
                    if (flag == MailMessageFlags.Deleted)
                    {
                        ExecuteDeleteCommands(exchangeService, messages, remoteFolder, gracefulToken);
                    }
                    else
                    {
                        // Each unsupported flag gets its own database update for every message id
                        // in the group.
                        UpdateMessagesWithSetFlagsAndSave([.. messages.Select(m => m.Id)], flag);
                    }
                }
            }

            foreach (var messages in messagesWithClearFlags)
            {
                // The unsigned shift moves the clear bits down; key 0x00020000 becomes flags value
                // 0x0002.
                var exchangeFlags = ExchangeFlagsHelper.GetExchangeFlags((MailMessageFlags)(messages.Key >>> 16));

                if (exchangeFlags.flag != MailMessageFlags.None)
                {
                    try
                    {
                        var exchangeMessages = exchangeService.BindToItems(messages.Select(m => new ItemId(m.RemoteId)), BasePropertySet.IdOnly, gracefulToken);
                        // Zip pairs each summary with its bind response by position, so ClearFlags
                        // can see that message's current CombinedFlags.
                        var readMessages = messages.Zip(exchangeMessages, (s, r) => (s, r)).Where(p => p.r.ErrorCode == ServiceError.NoError).ToList();

                        if (readMessages.Any<(MailMessageSummary s, GetItemResponse r)>())
                        {
                            foreach (var rMessage in readMessages)
                            {
                                (rMessage.r.Item as EmailMessage).ClearFlags(exchangeFlags.flag, rMessage.s.CombinedFlags);
                            }
                            //We should send the request only when there is a change in a message status
                            if (readMessages.Any(p => p.r.Item.IsDirty))
                            {
                                // As with set flags, only dirty items are written back,
                                // overwriting the server copy and saving only.
                                exchangeService.UpdateItems(readMessages.Where(p => p.r.Item.IsDirty).Select(p => p.r.Item), remoteFolder.Id, ConflictResolutionMode.AlwaysOverwrite, MessageDisposition.SaveOnly, null, gracefulToken);
                            }
                        }

                        //Update messages in db
                        //Keep it outside "if (readMessages.Any())", so the message wouldn't be stuck with an wrong flag
                        UpdateMessagesWithClearFlagsAndSave([.. messages.Select(m => m.Id)], exchangeFlags.flag);
                    }
                    catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                    {
                        throw;
                    }
                    catch (ServiceResponseException ex)
                    {
                        logger.LogServiceResponseException(ex);
                        telemetry.SendServiceResponseException(ex, nameof(ExecuteFlagCommands));
                        activityObserver.OnNext(new ActivityInfo(Core.Enums.Activity.FlagsRemoveFailed, Core.Enums.ActivityType.Error, [cacheFolder?.RemoteName ?? ""], ex.Message ?? string.Empty));
                    }
                }

                foreach (MailMessageFlags flag in exchangeFlags.unsupportedFlags)
                {
                    // Unsupported clear flags are only recorded locally; unlike the set pass, no
                    // flag triggers a server delete here.
                    UpdateMessagesWithClearFlagsAndSave([.. messages.Select(m => m.Id)], flag);
                }
            }
        }

        /// <summary>
        /// Uploads messages marked for append, in ascending Id order, as MIME items into the remote
        /// folder and records the resulting server ids.
        /// </summary>
        private void ExecuteAppendCommands(ExchangeService exchangeService, ExchangeFolder remoteFolder, Folder cacheFolder, CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            // Sorting by Id keeps uploads in creation order and makes the first message the one
            // checked for an earlier upload.
            IReadOnlyList<MailMessageSummary> mailMessages = [.. mailAccountDbContext.MailMessageSummaries.GetMessagesForAppend(cacheFolder.Id).OrderBy(x => x.Id)];

            if (mailMessages.Any())
            {
                int currentMessageIndex = 0;
                var firstMessage = mailMessages[currentMessageIndex];

                // If we are lucky, this file is already present on server (but not in local mime file cache)
                // Otherwise first mime file can be appended like any other file
                if (ExchangeMailCommandHandlerHelper.CheckIfMessageIdAlreadyPresentOnServerButNotInLocalCache(exchangeService, mailAccountDbContext, firstMessage.MessageId, cacheFolder.Id, cacheFolder.RemoteId, out string alreadyUploadedFileUniqueId, gracefulToken))
                {
                    // Loads the server copy found by MessageId so its Id and ConversationId can be
                    // stored without uploading it again.
                    var file = EmailMessage.Bind(exchangeService, new ItemId(alreadyUploadedFileUniqueId), ExchangeHelper.MessageAppendPropertySet, gracefulToken);

                    // An unseen local message forces IsRead false on the existing server copy
                    // before its ids are recorded.
                    if (!firstMessage.CombinedFlags.HasFlag(MailMessageFlags.Seen))
                    {
                        file.IsRead = false;    //failsafe for edge cases like exchange overriding this value when NOT called
                        file.Update(ConflictResolutionMode.AlwaysOverwrite, shutdownToken);
                    }

                    // Records the server ids and moves the start index past the first message so
                    // the loop does not upload it again.
                    UpdateAppendedMessage(firstMessage, file.Id.ToString(), cacheFolder.Id, file.ConversationId.UniqueId);
                    ++currentMessageIndex;
                }

                for (int i = currentMessageIndex; i < mailMessages.Count; i++)
                {
                    // Both tokens are checked between messages, so cancellation stops the batch
                    // only at a message boundary.
                    gracefulToken.ThrowIfCancellationRequested();
                    shutdownToken.ThrowIfCancellationRequested();

                    MailMessageSummary mailMessageSummary = mailMessages[i];
                    // Only summaries without a RemoteId are uploaded; the else branch clears
                    // Append on the others.
                    if (string.IsNullOrEmpty(mailMessageSummary.RemoteId))
                    {
                        string messageFilePath = string.Empty;
                        try
                        {
                            // The entity returned by Find, not the list item, is the one whose
                            // flags are read and whose state is saved after the upload.
                            var message = mailAccountDbContext.MailMessageSummaries.Find(mailMessageSummary.Id);

                            // WriteToFile produces the message's MIME on disk and returns the path
                            // that the finally block deletes.
                            messageFilePath = mailMessageUtils.WriteToFile(mailMessageSummary.Id);
                            try
                            {
                                byte[] messageData;
                                using (FileStream fileStream = new FileStream(messageFilePath, FileMode.Open, FileAccess.Read))
                                {
                                    messageData = new byte[fileStream.Length];
                                    fileStream.Read(messageData, 0, (int)fileStream.Length);
                                }

                                EmailMessage emailMessage = new EmailMessage(exchangeService);
                                emailMessage.MimeContent = new MimeContent(Encoding.UTF8.HeaderName, messageData);
                                // Non-draft messages get the read flag in PR_MESSAGE_FLAGS so the
                                // server does not store them as drafts.
                                if (!message.CombinedFlags.HasFlag(MailMessageFlags.Draft))
                                {
                                    emailMessage.SetExtendedProperty(ExchangeHelper.PR_MESSAGE_FLAGS, PR_MESSAGE_FLAGS.MSGFLAG_READ);
                                }
                                // Timestamps use an invariant sortable UTC pattern, for example
                                // 2020-01-31T14:05:09Z, so the culture cannot change the digits.
                                emailMessage.SetExtendedProperty(ExchangeHelper.PR_CLIENT_SUBMIT_TIME, message.UtcDate.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                                emailMessage.SetExtendedProperty(ExchangeHelper.PR_MESSAGE_DELIVERY_TIME, message.UtcDeliveryDate.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));

                                // Save creates the item in the remote folder; the read-state
                                // Update and the Load both need the Id assigned by that Save.
                                emailMessage.Save(remoteFolder.Id, shutdownToken);
                                if (!message.CombinedFlags.HasFlag(MailMessageFlags.Seen))
                                {
                                    emailMessage.IsRead = false;    //failsafe for edge cases like exchange overriding this value when NOT called
                                    emailMessage.Update(ConflictResolutionMode.AlwaysOverwrite, shutdownToken);
                                }
                                // Reloading fetches the server Id and ConversationId that
                                // UpdateAppendedMessage stores.
                                emailMessage.Load(ExchangeHelper.MessageAppendPropertySet, shutdownToken);

                                UpdateAppendedMessage(message, emailMessage.Id.ToString(), cacheFolder.Id, emailMessage.ConversationId.UniqueId);
                            }
                            catch (Exception ex) when (ServiceExceptionHelper.IsSpoolerHandledException(ex))
                            {
                                throw;
                            }
                            catch (ServiceResponseException ex)
                            {
                                logger.LogWarn($"remoteFolder.Append failed for message with Id:{message.Id}, Server message: {ex.Message}");

                                logger.LogServiceResponseException(ex);
                                telemetry.SendServiceResponseException(ex, nameof(ExecuteAppendCommands));
                                activityObserver.OnNext(new ActivityInfo(Core.Enums.Activity.MessageAppendFailed, Core.Enums.ActivityType.Error, [cacheFolder.RemoteName ?? ""], ex.Message ?? string.Empty));
                                // A failed upload clears Append and marks the message Deleted, so
                                // it is not retried on the next sync.
                                message.Append = false;
                                message.SetFlags(MailMessageFlags.Deleted);
                            }
                            catch (ServiceLocalException)
                            {
                                // Local EWS failures take the same outcome without logging or
                                // telemetry.
                                message.Append = false;
                                message.SetFlags(MailMessageFlags.Deleted);
                            }
                            catch (Exception ex)
                            {
                                logger.LogWarn($"remoteFolder.Append failed for message with Id:{message.Id}, Server message: {ex.Message}");

                                telemetry.SendException(ex, false);
                                activityObserver.OnNext(new ActivityInfo(Core.Enums.Activity.MessageAppendFailed, Core.Enums.ActivityType.Error, [cacheFolder.RemoteName ?? ""], ex.Message ?? string.Empty));
                                message.Append = false;
                                message.SetFlags(MailMessageFlags.Deleted);
                            }

                            // Persists the message after any outcome caught above, whether success
                            // fields or the Deleted marking.
                            mailAccountDbContext.MailMessageSummaries.Update(message);
                        }
                        finally
                        {
                            // The temporary MIME file is removed even when the upload throws; if
                            // WriteToFile threw, File.Exists guards the delete, and delete errors
                            // are only logged.
                            try
                            {
                                if (File.Exists(messageFilePath))
                                {
                                    File.Delete(messageFilePath);
                                }
                            }
                            catch (Exception ex)
                            {
                                logger.LogError(ex);
                            }
                        }
                    }
                    else
                    {
                        // A message marked for append that already has a RemoteId is not uploaded
                        // again; only its Append flag is cleared.
                        logger.LogWarn("Message with Append flag has UniqueId");
                        mailMessageSummary.Append = false;
                        mailAccountDbContext.MailMessageSummaries.Update(mailMessageSummary);
                    }
                }
            }
        }

        /// <summary>
        /// Links a summary to its server copy and clears Append; RemoteFolderId receives the local
        /// folder's Id passed by the callers.
        /// </summary>
        private void UpdateAppendedMessage(MailMessageSummary mailMessage, string uniqueId, ulong folderId, string conversationId)
        {
            mailMessage.Append = false;
            mailMessage.RemoteId = uniqueId;
            mailMessage.RemoteFolderId = folderId;
            mailMessage.ThreadUid = conversationId;

            mailAccountDbContext.MailMessageSummaries.Update(mailMessage);
        }

        /// <summary>
        /// Delegates removal of the folder's local-only message rows to the summaries store.
        /// </summary>
        private void DeleteLocalMessages(ulong folderId)
        {
            mailAccountDbContext.MailMessageSummaries.DeleteLocalMessages(folderId);
        }
    }
}

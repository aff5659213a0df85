/*
 * Brings one locally cached mail folder up to date with its IMAP server folder. ExecuteInternal
 * loads the cached folder, opens the server folder, and compares UID lists to split messages into
 * three groups: gone from the server, new on the server, and present on both. Gone messages are
 * deleted from the cache in batches. New ones have their summaries fetched, are created in the
 * temp folder, get their bodies downloaded, and are then moved into this folder. Messages present
 * on both get their flags refreshed. The IDs of unseen messages are gathered in a shared set that
 * goes out with the completion event, and observers hear about state changes, newly created unseen
 * messages, completion and success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MailKit;
using MailKit.Net.Imap;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.EventArguments;
using static OfficeSuite.Mail.Core.Extensions;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Utils;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// A spooler command that the caller can cancel. Its two tokens have separate roles:
    /// gracefulToken is checked only between fetch batches, while shutdownToken is passed into the
    /// IMAP fetch calls themselves.
    /// </summary>
    internal class SyncFolderServerToClientCommand : ImapCommand
    {
        /// <summary>
        /// Number of new messages whose full summaries are requested in one IMAP fetch while
        /// creating cache entries.
        /// </summary>
        private const int defaultFetchNewMessagesBatchSize = 100; 
        /// <summary>
        /// Flag-only fetches return much less data per message than full summaries, so this batch
        /// is larger.
        /// </summary>
        private const int fetchFlagsMessagesBatchSize = 500; 
        /// <summary>
        /// Number of UIDs passed to one delete call while removing cached messages that are gone
        /// from the server.
        /// </summary>
        private const int deleteMessagesFromDatabaseBatchSize = 50;

        /// <summary>
        /// Collects the database IDs of new messages that arrived unseen. It fills from the
        /// body-download callback, shrinks when a later flag fetch shows a message as Seen, and is
        /// passed as UnseenMessageIds in the completion event. A clone starts with an empty set.
        /// </summary>
        protected readonly HashSet<int> unseenMessageIds = new HashSet<int>();
        protected readonly IDbContextFactory<MailAccountDbContext> storageFactory;

        /// <summary>
        /// The batch size used for new-message fetches. It is set to the default in the
        /// constructor.
        /// </summary>
        private int fetchNewMessagesBatchSize;

        protected readonly ILogger logger;
        protected readonly ImapConnection imapConnection;
        protected readonly IMessageDownloader messageDownloader;
        protected readonly MailMessageUtils mailMessageUtils;
        protected readonly IObserver<MailOperationStateChangedEventArgs> stateChangedObserver;
        protected readonly IObserver<MailOperationSuccessfullyExecutedEventArgs> mailOperationSuccessfullyExecutedObserver;
        protected readonly IObserver<UnseenMessagesCreatedEventArgs> recentMessagesCreatedObserver;
        protected readonly IMailAccountIndexer mailAccountIndexer;
        protected readonly IObserver<FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObserver;
        protected readonly int folderId;

        /// <summary>
        /// Rebuilds an identical command from the constructor arguments, so Clone gives a fresh
        /// instance with an empty unseen set.
        /// </summary>
        private readonly Func<IMailCommand> cloneFunc;
        public override bool CanBeCancelled => true;

        public SyncFolderServerToClientCommand(
            int folderId,
            IInboundConnection inboundConnection,
            IMessageDownloader messageDownloader,
            ILogger logger,
            IDbContextFactory<MailAccountDbContext> storageFactory,
            MailMessageUtils mailMessageUtils,
            IObserver<MailOperationStateChangedEventArgs> stateChangedObserver,
            IObserver<MailOperationSuccessfullyExecutedEventArgs> mailOperationSuccessfullyExecutedObserver,
            IObserver<UnseenMessagesCreatedEventArgs> recentMessagesCreatedObserver,
            IMailAccountIndexer mailAccountIndexer,
            IObserver<FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObserver
            ) : base(inboundConnection)
        {
            // The lambda runs only when Clone is called, after the constructor has finished. By
            // then it reads the imapConnection field, which holds the connection already cast to
            // ImapConnection.
            cloneFunc = () => new SyncFolderServerToClientCommand(
                folderId,
                imapConnection,
                messageDownloader,
                logger,
                storageFactory,
                mailMessageUtils,
                stateChangedObserver,
                mailOperationSuccessfullyExecutedObserver,
                recentMessagesCreatedObserver,
                mailAccountIndexer,
                folderSynchronizationCompletedObserver
            );
            this.folderId = folderId;
            // GetFolder and CurrentlyOpenedAndSyncedFolder belong to ImapConnection, so the
            // connection is kept under that type. If the connection is not an ImapConnection, the
            // field is null.
            imapConnection = inboundConnection as ImapConnection;
            this.logger = logger;
            this.messageDownloader = messageDownloader;
            this.storageFactory = storageFactory;
            this.mailMessageUtils = mailMessageUtils;
            this.stateChangedObserver = stateChangedObserver;
            this.mailOperationSuccessfullyExecutedObserver = mailOperationSuccessfullyExecutedObserver;
            this.recentMessagesCreatedObserver = recentMessagesCreatedObserver;
            this.mailAccountIndexer = mailAccountIndexer;
            this.folderSynchronizationCompletedObserver = folderSynchronizationCompletedObserver;

            // Starts new-message fetching at 100 per batch.
            fetchNewMessagesBatchSize = defaultFetchNewMessagesBatchSize;
        }

        public override ISpoolerCommand Clone()
        {
            return cloneFunc();
        }

        /// <summary>
        /// Returns null in every case. The success event at the end is raised whenever the method
        /// returns normally, including when the cached folder is missing, the folder cannot be
        /// opened, or the folder has no changes. An exception or a cancellation skips that event,
        /// but the finally block still resets the state to Idle.
        /// </summary>
        public override object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            Folder cacheFolder = null;
            RemoteFolder remoteFolder = null;

            using (var storageContext = storageFactory.Create())
            {
                // SingleOrDefault gives null for an unknown folderId, and then nothing below is
                // synced.
                cacheFolder = storageContext.Folders.Where(f => f.Id == folderId).SingleOrDefault();
                if (cacheFolder != null)
                {
                    remoteFolder = imapConnection.GetFolder(cacheFolder.RemoteName) as RemoteFolder;

                    // Cached rows that share a UniqueId are removed before syncing. Otherwise the
                    // ToDictionary keyed by UniqueId in UpdateLocalCacheMessages would throw on
                    // the repeated key.
                    int deletedDuplicateMessages = storageContext.DeleteMessagesWithDuplicateUniqueIds(cacheFolder.Id);
                    if (deletedDuplicateMessages > 0)
                    {
                        logger.Log(LogType.Error, $"SyncFolderServerToClientCommand: duplicate UniqueIds found and deleted in folder {cacheFolder?.Name} with Id={cacheFolder?.Id}");
                    }
                }
            }

           
            if (remoteFolder != null && cacheFolder != null)
            {
                // A folder is only opened if it exists on the server and can be selected. Opening
                // a NonExistent or NoSelect folder would fail.
                if (!remoteFolder.IsOpen
                    && !remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent)
                    && !remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect))
                {
                    // ReadWrite access is requested here.
                    remoteFolder.Open(FolderAccess.ReadWrite);
                }

                // Under IMAP, UIDs are only valid while UIDVALIDITY stays the same. If the cached
                // value differs, cached UIDs cannot be matched to server messages, so the whole
                // sync is skipped.
                if (cacheFolder.UidValidity == (long) remoteFolder.UidValidity
                    && !remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent)
                    && !remoteFolder.Attributes.HasFlag(FolderAttributes.NoSelect))
                {
                    if (remoteFolder.IsOpen)
                    {
                        if (remoteFolder.UidValidity == (uint) cacheFolder.UidValidity)
                        {
                            remoteFolder.AttachEventListeners();
                            
                            // If the mod-sequence and the message count show no change, the UID
                            // fetch and all batch work are skipped. The success event is still
                            // raised at the end.
                            if (HasRemoteModifications(cacheFolder, remoteFolder))
                            {
                                try
                                {

                                    // This SyncingMessages notice is paired with the Idle notice
                                    // in the finally block, so observers never stay stuck in the
                                    // syncing state.
                                    stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs
                                    {
                                        State = MailOperationState.SyncingMessages
                                    });

                                    remoteFolder.ClearEventQueue();
                                    IList<IMessageSummary> remoteMessages = new List<IMessageSummary>();

                                    // In MailKit, the range 0 to -1 means every message from the
                                    // first index to the last. Only UIDs are requested, which
                                    // keeps this listing small even for large folders.
                                    remoteMessages = remoteFolder.Fetch(0, -1, MessageSummaryItems.UniqueId, shutdownToken);

                                    // MailKit message indexes are zero-based sequence positions.
                                    // Later batches use this map to turn UIDs back into the
                                    // indexes that the index-based Fetch overloads expect.
                                    Dictionary<uint, int> messageUniqueIdToIndexMap = remoteMessages.ToDictionary(msg => msg.UniqueId.Id, msg => msg.Index);

                                    // The reverse map, from index to UID, is only built the first
                                    // time something needs it: body download, recovering dropped
                                    // responses, or mapping flag results.
                                    var messageIndexToUniqueIdMap = new Lazy<Dictionary<int, uint>>(() =>
                                        messageUniqueIdToIndexMap.ToDictionary(x => x.Value, x => x.Key)
                                    );

                                    // The UIDs are widened to long so they can be compared with
                                    // the cached UniqueId column in the set operations below.
                                    var remoteUids = remoteMessages.Select(m => (long)m.UniqueId.Id).ToArray();

                                    IEnumerable<long> cacheUids = Enumerable.Empty<long>();
                                    IEnumerable<long> uniqueIdsForDelete = Enumerable.Empty<long>();
                                    IEnumerable<long> uniqueIdsThatAreNotPresentInOurCache = Enumerable.Empty<long>();
                                    IEnumerable<long> uniqueIdsForFlagUpdate = Enumerable.Empty<long>();

                                    using (MailAccountDbContext storageContext = storageFactory.Create())
                                    {
                                        // Only cached rows that count as remote messages and
                                        // belong to this folder are used, so items kept only on
                                        // the local side are never treated as deleted on the
                                        // server.
                                        cacheUids = storageContext.MailMessageSummaries.Where(EntityExpressions.RemoteMessage).Where(m => m.RemoteFolderId == cacheFolder.Id).Select(m => m.UniqueId).ToList();

                                        // Example: cached {1,2,3} and server {2,3,4} give delete
                                        // {1}, new {4} and flag update {2,3}. Each result is made
                                        // into an array so the later Count and Skip calls do not
                                        // run the query again.
                                        uniqueIdsForDelete = cacheUids.Except(remoteUids).ToArray();

                                        uniqueIdsThatAreNotPresentInOurCache = remoteUids.Except(cacheUids).ToArray();

                                        uniqueIdsForFlagUpdate = remoteUids.Except(uniqueIdsThatAreNotPresentInOurCache).ToArray();

                                        if (uniqueIdsForDelete.Count() > 0)
                                        {
                                            // For example, 120 UIDs to delete are handled as
                                            // batches of 50, 50 and 20. Each batch call receives
                                            // its skip offset and take size.
                                            new Batch(deleteMessagesFromDatabaseBatchSize, uniqueIdsForDelete.Count()).ExecuteBatch(
                                                (skip, take) =>
                                                {
                                                    IEnumerable<long> deleteBatch = uniqueIdsForDelete.Skip(skip).Take(take);
                                                    storageContext.DeleteMailMessageSummariesByUniqueId(cacheFolder.Id, deleteBatch);
                                                    System.Threading.Thread.Sleep(10);
                                                });
                                        }
                                    }

                                    // This counter is reused: first it counts created messages,
                                    // then it is reset and counts messages whose flags changed.
                                    int messagesCounter = 0;

                                    List<int> unilateralResponseIndexes = new List<int>();

                                    if (uniqueIdsThatAreNotPresentInOurCache.Count() > 0)
                                    {
                                        // https://github.com/jstedfast/MailKit/issues/584#issuecomment-433417007
                                        uniqueIdsThatAreNotPresentInOurCache = uniqueIdsThatAreNotPresentInOurCache.Reverse();

                                        int tempFolderId;
                                        using (var context = storageFactory.Create())
                                        {
                                            // New messages are first created in the single temp
                                            // folder. Single throws if no temp folder exists, or
                                            // if there is more than one.
                                            var tempFolder = context.Folders.Where(EntityExpressions.IsTempFolder).Single();
                                            tempFolderId = tempFolder.Id;
                                        }

                                        new Batch(fetchNewMessagesBatchSize, uniqueIdsThatAreNotPresentInOurCache.Count()).ExecuteBatch((startIndex, batchSize) =>
                                        {
                                            // Skip and Take run on the reversed sequence, so batch
                                            // 0 holds the last 100 new UIDs in index order.
                                            IEnumerable<long> batchOfUids = uniqueIdsThatAreNotPresentInOurCache.Skip(startIndex).Take(batchSize);

                                            var remoteIndexList = new List<int>();

                                            foreach (var uid in batchOfUids)
                                            {
                                                // Every UID here came from remoteUids, so the lookup
                                                // in the map built from that same fetch always finds
                                                // it.
                                                remoteIndexList.Add(messageUniqueIdToIndexMap[(uint)uid]);
                                            }

                                            if (remoteIndexList.Count() > 0)
                                            {
                                                // Cancellation is checked before each batch's
                                                // network work, so a cancel stops between batches
                                                // and never in the middle of saving one.
                                                gracefulToken.ThrowIfCancellationRequested();

                                                // A NO response or another IMAP command error is
                                                // retried by FetchMessageRetryAction. The filter's
                                                // ref list collects message indexes that were not
                                                // given back for the request. After this phase,
                                                // those indexes are turned back into UIDs so their
                                                // flags are still fetched.
                                                IList<IMessageSummary> remoteMessagesBatch = FetchMessageRetryAction(() =>
                                                {
                                                    var headersToInclude = new HashSet<string> { "importance", "delivery-date" }; // For compatibility with libs workaround without libs changing - https://stackoverflow.com/a/34926039

                                                    // The Envelope, BodyStructure, size, date and flags
                                                    // fetched here, plus the two named headers, are what
                                                    // CreateCacheMessages turns into cache rows.
                                                    var messages = remoteFolder.Fetch(remoteIndexList, MessageSummaryItems.UniqueId | MessageSummaryItems.Size | MessageSummaryItems.InternalDate | MessageSummaryItems.Flags | MessageSummaryItems.Envelope | MessageSummaryItems.BodyStructure, headersToInclude, shutdownToken);

                                                    return mailMessageUtils.FilterUnilateralResponses(messages.ToList(), remoteIndexList, ref unilateralResponseIndexes);
                                                });

                                                

                                                // The rows are created against tempFolderId, not the
                                                // target folder. They are only moved to the target
                                                // folder in the download callback below.
                                                IEnumerable<MailMessageSummary> cacheMessages = mailMessageUtils.CreateCacheMessages(tempFolderId, remoteMessagesBatch, remoteFolder);

                                                mailMessageUtils.SaveCacheMessagesWithAddressesAndParts(cacheMessages);

                                                // The callback runs for each set of messages whose
                                                // bodies finished downloading. The download gets
                                                // both tokens, so it can also stop early.
                                                messageDownloader.FetchMessageBodies(cacheMessages.ToList(), remoteMessagesBatch.ToList(), remoteIndexList, remoteFolder, messageIndexToUniqueIdMap.Value,
                                                    (downloadedMessages) =>
                                                    {
                                                        using (MailAccountDbContext context = storageFactory.Create())
                                                        using (DbContextTransaction transaction = context.BeginTransaction())
                                                        {
                                                            // To prevent HasRemoteModifications returns true on app restart
                                                            context.UpdateMessageFolderIdAndRemoteFolderId(cacheFolder.Id, downloadedMessages.Select(m => m.Id));
                                                            transaction.Commit();
                                                        }

                                                        // The indexer is woken only after the move is
                                                        // committed, so it sees the messages in their final
                                                        // folder.
                                                        mailAccountIndexer.WakeUp();

                                                        // OriginalFlags holds the flags reported by the
                                                        // server. A message without Seen counts as new
                                                        // unread mail.
                                                        int[] unseenMessages = downloadedMessages.Where(m => m.OriginalFlags.HasFlag(MailMessageFlags.Seen) == false).Select(m => m.Id).ToArray();

                                                        unseenMessageIds.UnionWith(unseenMessages);

                                                        // The event is only raised when the set of
                                                        // downloaded messages actually contains unseen ones.
                                                        if (unseenMessages.Count() > 0)
                                                        {
                                                            recentMessagesCreatedObserver.OnNext(new UnseenMessagesCreatedEventArgs
                                                            {
                                                                DestinationFolderAttributes = cacheFolder.FolderAttributes,
                                                                MessageIds = unseenMessages,
                                                                SyncDate = cacheFolder.LastSyncDateUtc
                                                            });
                                                        }

                                                        // The null check keeps the counter unchanged if the
                                                        // callback gets no list.
                                                        messagesCounter += downloadedMessages != null ? downloadedMessages.Count() : 0;
                                                    },
                                                    gracefulToken,
                                                    shutdownToken);
                                            }
                                        });

                                        logger.Log(LogType.Info, $"SyncServerToClientUsingFetchIndex: {messagesCounter} messages have been CREATED in Folder - Name '{cacheFolder?.Name}'");
                                    }

                                    // Refetch was returing by the IMAP this messages, so we did not ask for its flags.
                                    if (unilateralResponseIndexes.Count() > 0)
                                    {
                                        // Indexes that are not in the index-to-UID map are
                                        // skipped. Union then drops any UID that is already queued
                                        // for a flag update.
                                        var uniqueIdsFromDroppedMessages = GetMessageUidsByIndex(unilateralResponseIndexes, messageIndexToUniqueIdMap.Value);
                                        uniqueIdsForFlagUpdate = uniqueIdsForFlagUpdate.Union(uniqueIdsFromDroppedMessages);
                                    }

                                    messagesCounter = 0;

                                    if (uniqueIdsForFlagUpdate.Count() > 0)
                                    {
                                        // For example, 1,200 UIDs are handled as flag batches of
                                        // 500, 500 and 200.
                                        new Batch(fetchFlagsMessagesBatchSize, uniqueIdsForFlagUpdate.Count()).ExecuteBatch((startIndex, batchSize) =>
                                         {
                                             // The batch is made into a List because it may be
                                             // extended below with UIDs that were dropped in this
                                             // fetch.
                                             List<long> batchOfUids = uniqueIdsForFlagUpdate.Skip(startIndex).Take(batchSize).ToList();

                                             List<int> remoteIndexList = new List<int>();

                                             foreach (var uid in batchOfUids)
                                             {
                                                 remoteIndexList.Add(messageUniqueIdToIndexMap[(uint)uid]);
                                             }

                                             if (remoteIndexList.Count() > 0)
                                             {
                                                 gracefulToken.ThrowIfCancellationRequested();

                                                 // Each flag batch gets its own list, so dropped
                                                 // indexes from one batch do not leak into the next.
                                                 List<int> newUnilateralResponseIndexes = new List<int>();

                                                 IList<IMessageSummary> remoteMessagesBatch = FetchMessageRetryAction(() =>
                                                 {
                                                     var messages = remoteFolder.Fetch(remoteIndexList, MessageSummaryItems.UniqueId | MessageSummaryItems.Flags, shutdownToken);

                                                     // The filtered result is not used here. The call
                                                     // only records the dropped indexes, and the full
                                                     // fetched list is returned for mapping.
                                                     mailMessageUtils.FilterUnilateralResponses(messages.ToList(), remoteIndexList, ref newUnilateralResponseIndexes);

                                                     return messages;
                                                 });

                                                 if (newUnilateralResponseIndexes.Count() > 0)
                                                 {
                                                     // The dropped UIDs are added to the batch so their
                                                     // cached rows are loaded along with the others.
                                                     List<long> uidsFromDroppedMessages = GetMessageUidsByIndex(newUnilateralResponseIndexes, messageIndexToUniqueIdMap.Value);

                                                     batchOfUids = batchOfUids.Union(uidsFromDroppedMessages).ToList();
                                                 }

                                                 List<int> updatedMessageIds = new List<int>();

                                                 using (MailAccountDbContext storageContext = storageFactory.Create())
                                                 {
                                                     // batchOfUids.Contains becomes a membership test on
                                                     // UniqueId, limited to this folder's remote
                                                     // messages.
                                                     var cacheMessageSummaries = storageContext.MailMessageSummaries.Where(EntityExpressions.RemoteMessage)
                                                         .Where(m => m.RemoteFolderId == cacheFolder.Id)
                                                         .Where(m => batchOfUids.Contains(m.UniqueId)).ToList();

                                                     // Summaries that arrive without a UID are matched
                                                     // through their index, using the reverse map.
                                                     var uniqueIdToRemoteMessageMap = BuildUniqueIdToRemoteMessageMapping(remoteMessagesBatch, messageIndexToUniqueIdMap.Value);

                                                     // Only rows whose flag value actually differs are
                                                     // changed, and their IDs are returned.
                                                     updatedMessageIds = UpdateLocalCacheMessages(cacheMessageSummaries, uniqueIdToRemoteMessageMap);

                                                     foreach (var cacheMessage in cacheMessageSummaries)
                                                     {
                                                         // A message that was new earlier in this run and is
                                                         // now Seen, for example read on another client, is
                                                         // removed from the unseen set before the completion
                                                         // event is sent.
                                                         ExcludeMessageFromUnseenListIfSeenFlagWasSet(cacheMessage);

                                                         storageContext.MailMessageSummaries.Update(cacheMessage);
                                                     }
                                                 }

                                                 // The count adds up across flag batches, so the log
                                                 // below shows the total number of updated messages.
                                                 messagesCounter += updatedMessageIds.Count;
                                             }
                                         });
                                    }

                                    // The count logged here covers every flag batch.
                                    logger.Log(LogType.Info, $"SyncServerToClientUsingFetchIndex.FolderOpened: {messagesCounter} messages flags was UPDATED in Folder - Name '{cacheFolder?.Name}'");

                                    // The old sync date is saved before it is overwritten, because
                                    // the completion event reports both the previous and the new
                                    // sync time.
                                    var PreviousSyncDate = cacheFolder.LastSyncDateUtc;

                                    using (var storageContext = storageFactory.Create())
                                    {
                                        // Storing the server's HighestModSeq lets the next
                                        // HasRemoteModifications call compare against it and skip
                                        // a folder that has not changed.
                                        cacheFolder.HighestModSeq = (long)remoteFolder.HighestModSeq;
                                        cacheFolder.LastSyncDateUtc = DateTime.UtcNow;
                                        storageContext.Folders.Update(cacheFolder);
                                    }

                                    // The event carries the same HashSet instance that this
                                    // command fills, not a copy.
                                    folderSynchronizationCompletedObserver.OnNext(new FolderSynchronizationCompletedEventArgs
                                    {
                                        FolderId = cacheFolder.Id,
                                        MailFolderAttributes = cacheFolder.FolderAttributes,
                                        UnseenMessageIds = unseenMessageIds,
                                        PreviousSyncDate = PreviousSyncDate,
                                        SyncDate = cacheFolder.LastSyncDateUtc
                                    });
                                }
                                finally
                                {
                                    stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs
                                    {
                                        State = MailOperationState.Idle
                                    });
                                }
                            }
                        }
                        else
                        {
                            logger.Log(LogType.Info, "UIDValidity mismatch for folder name " + remoteFolder?.Name);
                        }
                        // Once a folder is open, it is recorded as the connection's current
                        // folder, even if the UIDVALIDITY check failed or the sync was skipped.
                        imapConnection.CurrentlyOpenedAndSyncedFolder = remoteFolder;
                    }
                    else
                    {
                        logger.Log(LogType.Info, "Folder not opened " + remoteFolder?.Name);
                    }
                }
            }

            // Observers are told the run succeeded whenever execution reaches this point.
            mailOperationSuccessfullyExecutedObserver.OnNext(new MailOperationSuccessfullyExecutedEventArgs());
            return null;
        }

        /// <summary>
        /// The check uses CombinedFlags, not OriginalFlags, so a Seen flag on either side removes
        /// the message from the unseen set.
        /// </summary>
        private void ExcludeMessageFromUnseenListIfSeenFlagWasSet(IMailMessageSummary mailMessageSummary)
        {
            bool messageIsBeingRead = mailMessageSummary.CombinedFlags.HasFlag(MailMessageFlags.Seen);
            bool messageIsUnseen = unseenMessageIds.Contains(mailMessageSummary.Id);

            if (messageIsBeingRead && messageIsUnseen)
            {
                unseenMessageIds.Remove(mailMessageSummary.Id);
            }
        }

        /// <summary>
        /// Returns true when HighestModSeq is 0, which is never recorded; when the server's
        /// mod-sequence is higher; or when the counts differ. Example: a stored mod-sequence of 900
        /// against 900 on the server, with 120 cached messages against 125 on the server, still
        /// returns true because of the count.
        /// </summary>
        private bool HasRemoteModifications(Folder cacheFolder, IMailFolder remoteFolder)
        {
            // This counts cached rows for the folder. Messages still sitting in the temp folder
            // are not included, so an interrupted download shows up as a count mismatch on the
            // next run.
            var localMailCount = GetRemoteFolderMessageCount(cacheFolder.Id);

            var hasModifications =
                cacheFolder.HighestModSeq == 0 ||
                (ulong)cacheFolder.HighestModSeq < remoteFolder.HighestModSeq ||
                (localMailCount != remoteFolder.Count);

            return hasModifications;
        }

        /// <summary>
        /// Allows up to six attempts: the first call plus five retries. When attempt six fails, the
        /// original exception is thrown again. Only ImapCommandException is caught, so other
        /// errors, including cancellation, pass straight through. Every caught failure is retried,
        /// but only NO responses are logged.
        /// </summary>
        private IList<IMessageSummary> FetchMessageRetryAction(Func<IList<IMessageSummary>> fetchMessageAction)
        {
            int retryCount = 0;
            int maxRetry = 5;

            while (retryCount <= maxRetry)
            {
                try
                {
                    return fetchMessageAction();
                }
                catch (ImapCommandException ex)
                {
                    if (retryCount == maxRetry) throw;

                    retryCount++;

                    if (ex.Response == ImapCommandResponse.No)
                    {
                        logger.Log(LogType.Error, "IMAP fetch NO response: " + ex.Message + ".Retrying...");
                    }
                    continue;
                }                
            }
            return new List<IMessageSummary>();
        }

        /// <summary>
        /// Indexes missing from the map are skipped without any error, so the result can be shorter
        /// than the input.
        /// </summary>
        private List<long> GetMessageUidsByIndex(List<int> indexes, Dictionary<int, uint> indexToUniqueIdMap)
        {
            List<long> uids = new List<long>();

            foreach (var index in indexes)
            {
                if (indexToUniqueIdMap.ContainsKey(index))
                {
                    uids.Add(indexToUniqueIdMap[index]);
                }
            }

            return uids;
        }

        /// <summary>
        /// A summary with a nonzero UID is keyed by that UID. Otherwise its index is looked up in
        /// the reverse map, which throws if the index is unknown. Add throws if two summaries give
        /// the same UID.
        /// </summary>
        protected Dictionary<uint, IMessageSummary> BuildUniqueIdToRemoteMessageMapping(
            IEnumerable<IMessageSummary> remoteMessages,
            Dictionary<int, uint> indexToUniqueIdMap
        )
        {
            var uniqueIdToRemoteMessageMap = new Dictionary<uint, IMessageSummary>();

            foreach (var remoteMessage in remoteMessages)
            {
                if (remoteMessage.UniqueId.Id > 0)
                {
                    uniqueIdToRemoteMessageMap.Add(remoteMessage.UniqueId.Id, remoteMessage);
                }
                else
                {
                    uniqueIdToRemoteMessageMap.Add(indexToUniqueIdMap[remoteMessage.Index], remoteMessage);
                }
            }

            return uniqueIdToRemoteMessageMap;
        }

        /// <summary>
        /// Compares flags as integers and overwrites only OriginalFlags. Reading Flags.Value throws
        /// if a summary came back without flags, so the fetch must include
        /// MessageSummaryItems.Flags. UIDs on the server that have no cached row are ignored.
        /// </summary>
        private List<int> UpdateLocalCacheMessages(IEnumerable<MailMessageSummary> cacheMessages, Dictionary<uint, IMessageSummary> uniqueIdToRemoteMessageMap)
        {
            int updatedMessagesCounter = 0;

            // Keyed by UniqueId. This depends on the duplicate cleanup done earlier in
            // ExecuteInternal.
            Dictionary<long, MailMessageSummary> dictionaryOfCacheUids = cacheMessages.ToDictionary(m => m.UniqueId);

            var updatedMessageIds = new List<int>();

            foreach (var remotePair in uniqueIdToRemoteMessageMap)
            {
                var uniqueId = remotePair.Key;
                var remoteMessage = remotePair.Value;

                if (dictionaryOfCacheUids.ContainsKey(uniqueId))
                {
                    MailMessageSummary cacheMessage = dictionaryOfCacheUids[uniqueId];

                    // For example, a cached value of Seen against a server value of Seen plus
                    // Flagged differs, so the row is updated and its ID is returned.
                    if ((int)cacheMessage.OriginalFlags != ((int)remoteMessage.Flags.Value))
                    {
                        // Only update flags here
                        cacheMessage.OriginalFlags = remoteMessage.Flags.Value;
                        updatedMessageIds.Add(cacheMessage.Id);
                        updatedMessagesCounter++;
                    }
                }
            }

            return updatedMessageIds;
        }

        /// <summary>
        /// Counts every cached row whose RemoteFolderId matches, without the RemoteMessage filter
        /// used when the cached UIDs are listed.
        /// </summary>
        private int GetRemoteFolderMessageCount(int cacheFolderId)
        {
            using (var context = storageFactory.Create())
            {
                return context.MailMessageSummaries.Where(f => f.RemoteFolderId == cacheFolderId).Count();
            }
        }
    }
}

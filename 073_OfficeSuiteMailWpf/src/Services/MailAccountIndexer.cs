/*
 * Keeps a per-account full-text search index of mail messages in step with the mail store, using
 * one low-priority background thread. The thread wakes every few seconds or on request and indexes
 * either the message ids queued by callers or, every 30 minutes, the difference between stored and
 * indexed messages. Per message it writes the subject, the addresses, the text of text parts and
 * the attachment file names into the index database in one transaction per chunk. Part text goes
 * through an external indexing service process over IPC. Activation and deactivation must run on
 * the UI dispatcher thread, and subscribers are told which ids were indexed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MimeKit;
using QuareFen;
using QuareFen.Ipc;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Indexing;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Wpf.Services;
using IIndexingServiceProxy = OfficeSuite.Organizer.Wpf.Services.IIndexingServiceProxy;

namespace OfficeSuite.Mail.Wpf.Services
{
    /// <summary>
    /// Lifecycle: Activate starts the worker thread, WakeUp feeds it ids, and Deactivate cancels
    /// and joins it; Dispose releases only the wake-up signal.
    /// </summary>
    public class MailAccountIndexer : IMailAccountIndexer
    {
        private readonly IDispatcher uiDispatcher;
        private readonly ILogger logger;
        private readonly IGlobalSettings globalSettings;
        private readonly IMailAccountIndexDbContext indexDbContext;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;
        private readonly Func<IIndexingServiceProxy> indexingServiceProxyFactory;
        private readonly IAccountSettingsService accountSettingsService;
        /// <summary>
        /// Number of stale index ids deleted per batch; the code also reuses it as a 100 ms retry
        /// pause and as the multiplier for the reconnect back-off.
        /// </summary>
        private const int deleteBatchSize = 100;
        /// <summary>
        /// A message part is skipped after this many recorded failures; the value also caps
        /// connection retries and is the lower bound of the random back-off factor.
        /// </summary>
        private const int maxMessagePartIdFailures = 10;
        /// <summary>
        /// Longest idle wait, in milliseconds, between indexing cycles when no wake-up signal
        /// arrives.
        /// </summary>
        private int IndexTimeout { get; set; } = 10 * 1000;
        /// <summary>
        /// Set by WakeUp to cut the worker's idle wait short; the worker resets it at the start of
        /// each cycle.
        /// </summary>
        private readonly ManualResetEventSlim wakeUpSignal = new();
        /// <summary>
        /// Counts, per part id, how often indexing coincided with a change of the indexing
        /// service's process id; a part reaching maxMessagePartIdFailures is indexed with empty
        /// content.
        /// </summary>
        private readonly FailedMessagePartsInfo failedIndexingIds = new FailedMessagePartsInfo();

        /// <summary>
        /// Process id of the indexing service last seen; 0 means not yet looked up or no such
        /// process was found.
        /// </summary>
        private int lastProcessId;
        private Thread? workerThread;
        private CancellationTokenSource? deactivationTokenSource;
        private string name;
        private IIndexingServiceProxy? indexingServiceProxy;
        private List<int> processIds = new List<int>();
        /// <summary>
        /// MinValue makes the very first worker cycle a full index pass.
        /// </summary>
        private DateTime lastFullIndexCheckTime = DateTime.MinValue;
        private bool performFullIndex = false;
        private readonly object eventLock = new();
        /// <summary>
        /// Ids queued by WakeUp; being a set, an id queued twice before a cycle is indexed once.
        /// Access is guarded by locking the set itself.
        /// </summary>
        private HashSet<ulong> messageIdsQueue = new();
        private EventHandler<MailMessageIdsIndexed>? messageIdsIndexed;
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        private AtomicBoolean activated = new  AtomicBoolean(false);
        private bool disposedValue;

        public MailAccountIndexer(
            IDispatcher uiDispatcher,
            ILogger logger,
            IGlobalSettings globalSettings,
            IMailAccountIndexDbContext indexDbContext,
            IMailAccountDbContext mailAccountDbContext,
            IMailAccountPartContentDbContext mailAccountPartContentDbContext,
            Func<IIndexingServiceProxy> indexingServiceProxyFactory,
            IAccountSettingsService accountSettingsService)
        {
            this.uiDispatcher = uiDispatcher;
            this.logger = logger;
            this.globalSettings = globalSettings;
            this.indexDbContext = indexDbContext;
            this.mailAccountDbContext = mailAccountDbContext;
            this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
            this.indexingServiceProxyFactory = indexingServiceProxyFactory;
            this.accountSettingsService = accountSettingsService;
            // The name appears in log lines and as the worker thread name, so each account's
            // indexer can be told apart.
            this.name = this.GetType().Name + " (" + this.accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress) + ")";
        }

        /// <summary>
        /// Worker loop: each cycle flags a full pass if 30 minutes have passed, waits 3 s, indexes,
        /// then idles up to IndexTimeout or until woken. Any exception is logged and the loop
        /// carries on until deactivation is requested.
        /// </summary>
        private void ThreadWorker(object? data)
        {
            logger.LogInfo("Indexer thread started");

            while (!deactivationTokenSource!.IsCancellationRequested)
            {
                try
                {
                    // Reset before indexing, so a WakeUp that arrives during the cycle leaves the
                    // signal set and the idle wait below returns at once.
                    wakeUpSignal.Reset();

                    if (lastFullIndexCheckTime.AddMinutes(30) < DateTime.Now.ToUniversalTime())
                    {
                        lastFullIndexCheckTime = DateTime.Now.ToUniversalTime();
                        performFullIndex = true;
                    }

                    // Fixed 3 s pause, ended early only by deactivation; it lets several WakeUp
                    // calls accumulate into one batch.
                    WaitHandle.WaitAny(new[] {DeactivationToken.WaitHandle}, 3000);

                    if (!deactivationTokenSource.IsCancellationRequested)
                    {
                        IndexMessages();
                    }

                    WaitHandle.WaitAny(new[] {DeactivationToken.WaitHandle, wakeUpSignal.WaitHandle}, IndexTimeout);
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                }
            }

            logger.LogInfo("Exit indexer thread");
        }

        /// <summary>
        /// Compares ids in the subject index with ids of summaries in the given folders. For
        /// example, indexed {1,2,3} and stored {2,3,4} give toIndex [4] and toDelete [1].
        /// </summary>
        private (IReadOnlyList<ulong> toIndex, IReadOnlyList<ulong> toDelete) FullIndexSearch(IReadOnlyList<ulong> folderIdsForIndex)
        {          
            // The subject index is taken as the list of indexed messages, since every indexed
            // message gets exactly one subject row.
            HashSet<ulong> indexedIds = indexDbContext.SubjectIndexes.GetAllIds().ToHashSet();
            HashSet<ulong> fullIds = mailAccountDbContext.MailMessageSummaries
                .FindIdsWhereIn(MailMessageSummaryColumn.FolderId, folderIdsForIndex).ToHashSet();

            // Capacity is only a size hint; Math.Max keeps it from going negative when more ids
            // are indexed than stored.
            List<ulong> toIndex = new List<ulong>(Math.Max(fullIds.Count - indexedIds.Count, 0));
            List<ulong> toDelete = new List<ulong>();

            foreach (var fullId in fullIds)
            {
                if (!indexedIds.Contains(fullId))
                {
                    toIndex.Add(fullId);
                }
            }

            foreach (var summaryId in indexedIds)
            {
                if (!fullIds.Contains(summaryId))
                {
                    toDelete.Add(summaryId);
                }
            }

            return (toIndex, toDelete);
        }

        /// <summary>
        /// Chooses the ids for this cycle: a full pass diffs store and index and removes stale
        /// entries, otherwise the queue is drained. Ids queued during a full pass stay queued until
        /// the next ordinary cycle.
        /// </summary>
        private void IndexMessages()
        {
            IReadOnlyList<ulong> deletedIndexedIds;
            IReadOnlyList<ulong>? messageIds = null;
            if (performFullIndex)
            {
                // Folders flagged NoSelect or Trash are left out, so their messages count as
                // missing and their index entries get deleted.
                List<ulong> folderIdsForIndex = mailAccountDbContext.Folders.AsEnumerable()
                    .Where(f => !f.FolderAttributes.HasFlag(MailFolderAttributes.NoSelect) && !f.FolderAttributes.HasFlag(MailFolderAttributes.Trash))
                    .Select(f => f.Id)
                    .ToList();

                (messageIds, deletedIndexedIds) = FullIndexSearch(folderIdsForIndex);

                if (deletedIndexedIds.Count > 0)
                {
                    var batch = new Batch(deleteBatchSize, deletedIndexedIds.Count);
                    // Deletes proceed in windows of deleteBatchSize ids; after deactivation is
                    // requested each remaining window returns without deleting.
                    batch.ExecuteBatch((skip, take) =>
                    {
                        if (deactivationTokenSource!.IsCancellationRequested)
                        {
                            return;
                        }

                        var batchDeleteIds = deletedIndexedIds.Skip(skip).Take(take);
                        indexDbContext.DeleteSummaryContent(batchDeleteIds.ToList());
                    });
                }

                performFullIndex = false;
            }
            else
            {
                IReadOnlyList<ulong> messageIdsFromQueue;
                // Copy and clear under the same lock WakeUp uses, so no id added concurrently is
                // lost between the two steps.
                lock (messageIdsQueue)
                {
                    messageIdsFromQueue = messageIdsQueue.ToList();
                    messageIdsQueue.Clear();
                }

                messageIds = messageIdsFromQueue;
            }

            if (messageIds != null && messageIds.Count > 0)
            {
                // Chunks of 200 ids each get their own transaction, e.g. 450 ids give 200, 200 and
                // 50. A failing chunk is logged and the next one still runs; deactivation skips
                // the rest.
                foreach (var chunk in messageIds.Chunk(200))
                {
                    if (!deactivationTokenSource!.IsCancellationRequested)
                    {
                        try
                        {
                            IndexMessages(chunk.ToArray());
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexes one chunk inside one index-database transaction. Summaries, parts and addresses
        /// are fetched in three queries and grouped by message id. Ids with no summary are skipped,
        /// a message that throws is logged without stopping the others, and the transaction is
        /// committed either way.
        /// </summary>
        private void IndexMessages(IReadOnlyList<ulong> messageIds)
        {
            IReadOnlyList<MailMessageSummary>? summaries = null;
            using (Transaction transaction = indexDbContext.BeginTransaction())
            {
                summaries = mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, messageIds);
                var summaryById = summaries.ToDictionary(m => m.Id);
                var partsByMessageId = mailAccountDbContext.MailMessageParts.FindWhereIn(MailMessagePartColumn.SummaryId, messageIds).GroupBy(part => part.SummaryId).ToDictionary(g => g.Key);
                var addressesByMessageId = mailAccountDbContext.MailMessageAddresses.FindWhereIn(MailMessageSummaryAddressColumn.SummaryId, messageIds).GroupBy(part => part.SummaryId).ToDictionary(g => g.Key);

                for (var i = 0; i < messageIds.Count; i++)
                {
                    var messageId = messageIds[i];

                    if (summaryById.TryGetValue(messageId, out var summary))
                    {
                        try
                        {
                            IndexSubject(summary);

                            IEnumerable<MailMessageSummaryAddress> addresses;
                            if (addressesByMessageId.TryGetValue(messageId, out var addressesByMessageIdGrouping))
                            {
                                addresses = addressesByMessageIdGrouping;
                            }
                            else
                            {
                                addresses = Enumerable.Empty<MailMessageSummaryAddress>();
                            }

                            IndexAddresses(messageId, addresses);

                            IEnumerable<MailMessagePart> messageParts;
                            if (partsByMessageId.TryGetValue(messageId, out var partsByMessageIdGrouping))
                            {
                                messageParts = partsByMessageIdGrouping;
                            }
                            else
                            {
                                messageParts = Enumerable.Empty<MailMessagePart>();
                            }

                            // Only text/plain and text/html parts have content to index;
                            // attachment file names are handled separately further down.
                            var parts = messageParts
                                .Where(p => p.SummaryId == messageId && (p.Types.HasFlag(MailMessagePartTypes.TextPlain) || p.Types.HasFlag(MailMessagePartTypes.TextHtml)))
                                .ToList();

                            var orderedMessageParts = new List<MailMessagePart>();
                            // Non-attachment text parts form the message body; of these, HTML
                            // parts are used when present, otherwise plain-text parts, so a body
                            // sent in both forms is indexed once.
                            var plainTextParts = parts.Where(p => !p.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();
                            var plainTextWithoutHtmlParts = plainTextParts.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextHtml));

                            if (plainTextWithoutHtmlParts.Any())
                            {
                                orderedMessageParts.AddRange(plainTextWithoutHtmlParts);
                            }
                            else
                            {
                                plainTextWithoutHtmlParts = plainTextParts.Where(p => p.Types.HasFlag(MailMessagePartTypes.TextPlain));
                                
                                if (plainTextWithoutHtmlParts.Any())
                                {
                                    orderedMessageParts.AddRange(plainTextWithoutHtmlParts);
                                }
                            }

                            // Text parts that are attachments are indexed after the body parts.
                            var attachmentParts = parts.Except(plainTextParts);
                            orderedMessageParts.AddRange(attachmentParts);

                            if (orderedMessageParts.Count > 0)
                            {
                                foreach (var part in orderedMessageParts)
                                {
                                    IndexMessagePartContent(messageId, part, indexDbContext);
                                }
                            }

                            // File names are indexed for every attachment part, whatever its
                            // content type.
                            var messagesPartNameToIndex = messageParts
                                .Where(p => p.SummaryId == messageId && p.Types.HasFlag(MailMessagePartTypes.Attachment))
                                .ToList();

                            if (messagesPartNameToIndex.Count > 0)
                            {
                                foreach (var part in messagesPartNameToIndex)
                                {
                                    IndexMessagePartFileName(messageId, part, indexDbContext);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.LogError(e);
                        }
                    }
                }

                transaction.Commit();
            }

            // Raised on the worker thread after commit, with the ids of every summary found in the
            // chunk, including messages whose indexing threw.
            this.ThreadSafeInvoke(this.messageIdsIndexed, new MailMessageIdsIndexed { MessageIds = summaries.Select(m => m.Id) ?? new List<ulong>() });

        }

        /// <summary>
        /// Adds one subject row per message; the subject is stored as given, with no processing
        /// here.
        /// </summary>
        private void IndexSubject(MailMessageSummary summary)
        {
            string subject = summary.Subject;
            indexDbContext.SubjectIndexes.Insert(new[]
            {
                new MailMessageSubjectIndex
                {
                    EntityId = summary.Id,
                    Content = subject,
                }
            });
        }

        /// <summary>
        /// Builds one text per address field and always writes all four rows, using empty strings
        /// where a field has no address.
        /// </summary>
        private void IndexAddresses(ulong messageId, IEnumerable<MailMessageSummaryAddress> addresses)
        {
            var from = string.Empty;
            var to = string.Empty;
            var cc = string.Empty;
            var bcc = string.Empty;

            // The Sender address is preferred; the From address is used only when no Sender
            // exists.
            var fromAddress = addresses.FirstOrDefault(a => a.Type == MailMessageSummaryAddressTypes.Sender);
            if (fromAddress == null)
            {
                fromAddress = addresses.FirstOrDefault(a => a.Type == MailMessageSummaryAddressTypes.From);
            }

            if (fromAddress != null)
            {
                from = fromAddress.ToString();
            }

            var toAddresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.To);
            // Multiple recipients are joined with single spaces, e.g. two To addresses become "a
            // b"; no To addresses give an empty string.
            to = string.Join(" ", toAddresses.Select(a => a.ToString()));

            var ccAddresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.Cc);
            cc = string.Join(" ", ccAddresses.Select(a => a.ToString()));

            var bccAddresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.Bcc);
            bcc = string.Join(" ", bccAddresses.Select(a => a.ToString()));

            indexDbContext.SenderIndexes.Insert(new[]
            {
                new MailMessageSenderIndex
                {
                    EntityId = messageId,
                    Content = from,
                }
            });

            indexDbContext.ToIndexes.Insert(new[]
            {
                new MailMessageToIndex
                {
                    EntityId = messageId,
                    Content = to,
                }
            });

            indexDbContext.CcIndexes.Insert(new[]
            {
                new MailMessageCcIndex
                {
                    EntityId = messageId,
                    Content = cc,
                }
            });

            indexDbContext.BccIndexes.Insert(new[]
            {
                new MailMessageBccIndex
                {
                    EntityId = messageId,
                    Content = bcc,
                }
            });
        }

        /// <summary>
        /// Stores the part's extracted text, keyed by both message id and part id so several parts
        /// of one message can coexist.
        /// </summary>
        private void IndexMessagePartContent(ulong messageId, MailMessagePart mailMessagePart, IMailAccountIndexDbContext indexDbContext)
        {
            var messagePartId = mailMessagePart.Id;
            var content = IndexHtml(messagePartId);
            indexDbContext.PartContentIndexes.Insert(new[]
            {
                new MailMessagePartContentIndex
                {
                    EntityId = messageId,
                    PartId = messagePartId,
                    Content = content,
                }
            });
        }

        /// <summary>
        /// Waits on the deactivation token, so the pause ends early when the indexer is being
        /// deactivated.
        /// </summary>
        private void ThredSleep(int milisecondsTime)
        {
            this.deactivationTokenSource!.Token.WaitHandle.WaitOne(milisecondsTime);
        }

        private void IndexMessagePartFileName(ulong messageId, MailMessagePart mailMessagePart, IMailAccountIndexDbContext indexDbContext)
        {
            var fileName = mailMessagePart.FileName;
            indexDbContext.PartFileNameIndexes.Insert(new[]
            {
                new MailMessagePartFileNameIndex
                {
                    EntityId = messageId,
                    PartId = mailMessagePart.Id,
                    Content = fileName,
                }
            });
        }
        
        /// <summary>
        /// Sends the part's MIME text to the indexing service and returns its result. A part with
        /// maxMessagePartIdFailures recorded failures is not sent and yields an empty string.
        /// Connection or IO failures dispose the proxy and rethrow, so the message is logged and
        /// the next call reconnects.
        /// </summary>
        private string IndexHtml(ulong messagePartId)
        {
            string legacyResult = string.Empty;

            // Captured lazily before the first request, so a later restart of the service can be
            // detected by comparing process ids.
            if (lastProcessId == 0)
            {
                lastProcessId = GetWorkerProcessId();
            }

            if (failedIndexingIds.GetNumerOfFailures((int)messagePartId) < maxMessagePartIdFailures)
            {
                using var textPart = GetTextPart(messagePartId);

                // A missing or disconnected proxy is replaced by a new one from the factory and
                // connected with up to maxMessagePartIdFailures attempts.
                if (indexingServiceProxy == null || !indexingServiceProxy.IsConnected)
                {
                    indexingServiceProxy?.Dispose();
                    indexingServiceProxy = indexingServiceProxyFactory();

                    try
                    {
                        RetryOperation(() => indexingServiceProxy.ConnectAsync().GetAwaiter().GetResult(), maxMessagePartIdFailures);
                    }
                    catch (Exception)
                    {
                        // On a failed connect the proxy is dropped so the next part starts with a
                        // fresh one instead of a half-connected instance.
                        indexingServiceProxy.Dispose();
                        indexingServiceProxy = null;

                        throw;
                    }
                }

                try
                {
                    legacyResult = indexingServiceProxy.ProcessRequestAsync(textPart!.Text).GetAwaiter().GetResult();
                }
                catch (IpcException exception) when (exception.InnerException is IOException)
                {
                    indexingServiceProxy.Dispose();
                    indexingServiceProxy = null;

                    // Back-off of Next(10, 20) times 100 ms, i.e. 1000 to 1900 ms; the random
                    // spread keeps retries from landing at the same moment.
                    int randomTime = new Random().Next(maxMessagePartIdFailures, 20) * deleteBatchSize;
                    ThredSleep(randomTime);

                    try
                    {
                        int currentProcessId = GetWorkerProcessId();
                        // A different process id after an IO failure means the service process was
                        // replaced while handling this part, so the failure is charged to this
                        // part; after enough such failures the part is skipped.
                        if (currentProcessId != lastProcessId)
                        {
                            lastProcessId = currentProcessId;
                            failedIndexingIds.Add((int)messagePartId);
                        }
                    }
                    catch
                    {}

                    throw;
                }
            }

            return legacyResult;
        }

        /// <summary>
        /// Looks the service up by its configured executable name without extension and takes the
        /// first match; 0 when none is running.
        /// </summary>
        private int GetWorkerProcessId()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(globalSettings.MailIndexerServiceProcessName))
                .FirstOrDefault()?.Id ?? 0;
        }

        /// <summary>
        /// Runs the action until it succeeds, pausing 100 ms between tries. With maxNumberOfRetries
        /// 10 that is at most 10 calls and 9 pauses, after which the last exception is rethrown.
        /// </summary>
        private void RetryOperation(Action func, int maxNumberOfRetries)
        {
            for (var i = 0;;)
            {
                try
                {
                    i++;
                    func();

                    break;
                }
                catch
                {
                    if (i >= maxNumberOfRetries)
                    {
                        throw;
                    }

                    Thread.Sleep(deleteBatchSize);
                }
            }
        }

        /// <summary>
        /// Parses the part's stored header and body stream as a MIME entity; the result is null
        /// when the entity is not a text part.
        /// </summary>
        private TextPart? GetTextPart(ulong messagePartId)
        {
            TextPart? textPart = null;

            this.mailAccountPartContentDbContext.GetBodyAndHeaderStreamReadOnly(messagePartId, stream =>
            {
               textPart = MimeEntity.Load(stream) as TextPart;
            });

            return textPart;
        }

        public void WakeUp()
        {
            wakeUpSignal.Set();
        }

        /// <summary>
        /// Queues ids for the next ordinary cycle and wakes the worker; the ids are picked up after
        /// its 3 s pause.
        /// </summary>
        public void WakeUp(IReadOnlyList<ulong> messageIds)
        {
            lock (messageIdsQueue)
            {
                messageIdsQueue.AddRange(messageIds);
            }

            wakeUpSignal.Set();
        }

        /// <summary>
        /// Accessors take eventLock so subscribing from any thread cannot race with the copy taken
        /// in ThreadSafeInvoke.
        /// </summary>
        public event EventHandler<MailMessageIdsIndexed> MessageIdsIndexed
        {
            add
            {
                lock (this.eventLock)
                {
                    this.messageIdsIndexed += value;
                }
            }

            remove
            {
                lock (this.eventLock)
                {
                    this.messageIdsIndexed -= value;
                }
            }
        }

        /// <summary>
        /// The handler runs outside the lock on the calling thread, the worker thread here, so
        /// subscribers must marshal to the UI themselves.
        /// </summary>
        private void ThreadSafeInvoke<T>(EventHandler<T>? eventHandler, T eventArgs)
        {
            EventHandler<T>? handler;
            lock (this.eventLock)
            {
                handler = eventHandler;
            }

            handler?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// Synchronous wrappers block on the internal task; the async variants offload the thread
        /// join.
        /// </summary>
        public void Activate()
        {
            ActivateInternalAsync(false).GetAwaiter().GetResult();
        }

        public void Deactivate()
        {
            DeactivateInternalAsync(false).GetAwaiter().GetResult();
        }

        public Task ActivateAsync()
        {
            return ActivateInternalAsync(true);
        }

        public Task DeactivateAsync()
        {
            return DeactivateInternalAsync(true);
        }

        /// <summary>
        /// Must be called on the dispatcher thread. Cancels the worker, waits for it to exit, then
        /// disposes the token source; disposal comes after the join because the worker keeps
        /// reading the token until it leaves its loop. With runAsync the join runs on the thread
        /// pool so the dispatcher stays responsive.
        /// </summary>
        public async Task DeactivateInternalAsync(bool runAsync)
        {
            this.uiDispatcher.VerifyAccess();
            if (this.activated.Value)
            {
                this.logger.LogInfo($"{this.name}: Deactivate...");
                this.deactivationTokenSource?.Cancel();

                if (runAsync)
                {
                    await Task.Run(() =>
                    {
                        this.workerThread!.Join();
                    });
                }
                else
                {
                    this.workerThread!.Join();
                }

                this.subscriptions.Clear();
                this.activated.SetValue(false);
                this.deactivationTokenSource?.Dispose();
                this.logger.LogInfo($"{this.name}: Deactivate completed");
            }
        }

        /// <summary>
        /// Must be called on the dispatcher thread; a second call while active does nothing. Each
        /// activation creates a new token source and a new background thread, so an earlier
        /// deactivation does not leave the next run cancelled.
        /// </summary>
        public Task ActivateInternalAsync(bool runAsync)
        {
            this.uiDispatcher.VerifyAccess();
            if (!this.activated.Value)
            {
                this.deactivationTokenSource = new CancellationTokenSource();
                // The flag is set before the thread starts so the worker and any Deactivate call
                // see the indexer as active.
                this.activated.SetValue(true);
                this.logger.LogInfo($"{this.name}: Activating...");
                this.workerThread = new Thread(ThreadWorker);
                this.workerThread.IsBackground = true;
                this.workerThread.Name = this.name;
                this.workerThread.Start();
                // Priority is lowered right after start so indexing yields CPU time to the rest of
                // the application.
                this.workerThread.Priority = ThreadPriority.Lowest;
                this.logger.LogInfo($"{this.name}: Activation Completed");
            }

            return Task.CompletedTask;
        }

        private CancellationToken DeactivationToken => deactivationTokenSource!.Token;

        /// <summary>
        /// Only the wake-up signal is released here; the worker waits on its handle, so
        /// deactivating before Dispose keeps the worker from waiting on a disposed handle.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    wakeUpSignal?.Dispose();
                }

                disposedValue = true;
            }
        }

        ~MailAccountIndexer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

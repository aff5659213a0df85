/*
 * Keeps a per-account search index in step with the account's mail store, using a background
 * thread of lowest priority. Each pass compares the message ids already in the index database with
 * the ids of messages outside deleted or invisible folders. It removes index entries for messages
 * that are gone, in batches, and indexes each new message inside its own index transaction.
 * Indexing stores the subject, addresses, attachment file names and body text; the body text comes
 * back from an external indexing service, whose process may restart. Activate and Deactivate must
 * run on the UI dispatcher thread, WakeUp starts a pass early, and MessagesIndexed fires once per
 * committed message.
 */
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Indexing;
using OfficeSuite.Mail.Core.Messages;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Core
{
    public class MailAccountIndexer : IMailAccountIndexer
    {
        private readonly IDispatcher uiDispatcher;
        private readonly ILogger logger;
        private readonly IGlobalSettings globalSettings;
        private readonly IDbContextFactory<MailAccountIndexDbContext> indexDbContextFactory;
        private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;
        private readonly IAccountSettingsService accountSettingsService;
        /// <summary>
        /// Hands out the indexing service client that IndexHtml sends each text part to.
        /// </summary>
        private readonly IndexingServiceProvider indexingServiceFactory;
        private const int deleteBatchSize = 100;

        /// <summary>
        /// Longest wait in milliseconds between two passes of the worker loop, when no wake-up or
        /// deactivation comes first.
        /// </summary>
        private int IndexTimeout { get; set; } = 10000;
        /// <summary>
        /// Once a part reaches this many recorded failures, IndexHtml stops calling the service for
        /// it and indexes empty content instead.
        /// </summary>
        private const int maxMessagePartIdFailures = 10;
        /// <summary>
        /// Set by WakeUp and reset by the worker at the start of each pass, so a wake-up that
        /// arrives during a pass makes the next pass start at once.
        /// </summary>
        private readonly ManualResetEventSlim wakeUpSignal = new ManualResetEventSlim();
        /// <summary>
        /// Counts, per message part id, how often the indexing service process was seen to change
        /// while that part was being processed.
        /// </summary>
        private readonly FailedMessagePartsInfo failedMessagePartInfo = new FailedMessagePartsInfo();
        private readonly object eventLock = new object();
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();
        /// <summary>
        /// Process id of the indexing service seen last; 0 means not yet looked up or no such
        /// process found.
        /// </summary>
        private int lastProcessId = 0;
        private List<int> processIds = new List<int>();

        private AtomicBoolean activated = new AtomicBoolean(false);
        private Thread workerThread;
        private CancellationTokenSource deactivationTokenSource;
        /// <summary>
        /// Class name plus the account's mail address, used as the log prefix and as the worker
        /// thread's name.
        /// </summary>
        private string name;
        private EventHandler<MailMessagesIndexed> messagesIndexed;

        public MailAccountIndexer(IDispatcher uiDispatcher, ILogger logger, IGlobalSettings globalSettings, IDbContextFactory<MailAccountIndexDbContext> indexDbContextFactory, IDbContextFactory<MailAccountDbContext> accountDbContextFactory, IndexingServiceProvider indexingServiceFactory, IAccountSettingsService accountSettingsService)
        {
            this.uiDispatcher = uiDispatcher;
            this.logger = logger;
            this.globalSettings = globalSettings;
            this.indexDbContextFactory = indexDbContextFactory;
            this.accountDbContextFactory = accountDbContextFactory;
            this.indexingServiceFactory = indexingServiceFactory;
            this.accountSettingsService = accountSettingsService;

            // Reads the account's mail address once at construction; later changes to that setting
            // do not rename the indexer.
            this.name = GetType().Name + " (" + accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress) + ")";
        }

        /// <summary>
        /// Runs until deactivation is requested. Any exception from a pass is logged and the loop
        /// goes on, so one failing pass does not stop indexing.
        /// </summary>
        private void ThreadWorker(object data)
        {
            logger.Log(LogType.INFO, "Indexer thread started");
            while (!deactivationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // Reset comes before the pass, so a WakeUp call made while IndexMessages runs
                    // is not lost.
                    wakeUpSignal.Reset();
                    IndexMessages();
                    // Ends the wait early when deactivation is requested or WakeUp is called;
                    // otherwise it returns after IndexTimeout.
                    WaitHandle.WaitAny(new WaitHandle[] { DeactivationToken.WaitHandle, wakeUpSignal.WaitHandle }, IndexTimeout);
                }
                catch (Exception ex)
                {
                    logger.LogException(ex);
                }
            }
            logger.Log(LogType.INFO, "Exit indexer thread");
        }

        /// <summary>
        /// Works out the two set differences between the index and the account, then deletes first
        /// and adds second. Cancellation is checked before each delete batch and before each
        /// message, so deactivation does not wait for a whole pass.
        /// </summary>
        private void IndexMessages()
        {
            IList<int> ids;

            using (MailAccountIndexDbContext indexDbContext = indexDbContextFactory.Create())
            {
                // The index context is disposed before the account is read, so no index connection
                // stays open during the account query.
                ids = indexDbContext.GetIndexedIds();
            }

            IList<int> messageIdsToIndex;
            using (var accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                // Folders that have either Deleted or Invisible set are excluded.
                var folderIdsToExclude = accountDbContext.Folders.Where(f => f.FolderFlags.HasFlag(FolderFlags.Deleted) || f.FolderFlags.HasFlag(FolderFlags.Invisible)).Select(f => f.Id).ToList();
                // Messages in excluded folders are left out here, so they count as removed below
                // and their index entries are deleted.
                messageIdsToIndex = accountDbContext.MailMessageSummaries.Where(m => folderIdsToExclude.Contains(m.FolderId) == false).Select(m => m.Id).ToList();
            }

            // Messages in the account but not yet in the index; for example, account {1,2,3} and
            // index {2,3,4} give diff {1}.
            var diff = messageIdsToIndex.Except(ids).ToList();
            // Index entries with no matching message; in the same example this is {4}.
            var messageIdsDeletedFromAccount = ids.Except(messageIdsToIndex).ToList();
            if (messageIdsDeletedFromAccount.Count > 0)
            {
                using (MailAccountIndexDbContext indexDbContext = indexDbContextFactory.Create())
                {
                    new Batch(deleteBatchSize, messageIdsDeletedFromAccount.Count).ExecuteBatch((skip, take) =>
                    {
                        if (!deactivationTokenSource.IsCancellationRequested)
                        {
                            var batch = messageIdsDeletedFromAccount.Skip(skip).Take(take);
                            indexDbContext.DeleteIds(batch);
                        }
                    });
                }
            }

            if (diff.Count > 0)
            {
                // A failure on one message is logged and skipped. Its id was never committed to
                // the index, so the next pass tries it again.
                foreach (var messageId in diff)
                {
                    if (!deactivationTokenSource.IsCancellationRequested)
                    {
                        try { IndexMessage(messageId); }
                        catch (Exception ex) { logger.LogException(ex); }
                    }
                }
            }
        }

        /// <summary>
        /// Writes every index row for one message inside a single transaction. An exception from
        /// any step, such as a rethrown service error, skips the commit and the notification, so no
        /// message is left half indexed.
        /// </summary>
        private void IndexMessage(int messageId)
        {
            using (MailAccountIndexDbContext indexDbContext = indexDbContextFactory.Create())
            {
                using (var transaction = indexDbContext.BeginTransaction())
                {
                    IndexSubject(messageId, indexDbContext);
                    IndexAddresses(messageId, indexDbContext);

                    List<MailMessagePart> mailMessageParts;
                    using (MailAccountDbContext accountDbContext = accountDbContextFactory.CreateReadOnly())
                    {
                        mailMessageParts = accountDbContext.MailMessageParts.Where(p => p.SummaryId == messageId).ToList();
                    }

                    // Despite its name, this keeps only parts flagged Body or BodyHtml, with or
                    // without the Attachment flag.
                    var mailMessagePartsNotDeleted = mailMessageParts.Where(p => p.SummaryId == messageId && (p.Types.HasFlag(MailMessagePartTypes.Body) || p.Types.HasFlag(MailMessagePartTypes.BodyHtml))).ToList();

                    List<MailMessagePart> mailMessagePartsToIndex = new List<MailMessagePart>();

                    // Body parts that are not attachments; these are the message's own text.
                    var mailMessagePartToIndexExists = mailMessagePartsNotDeleted.Where(p => !p.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();
                    var tmMailMessagePartToIndexExists = mailMessagePartToIndexExists.Where(p => p.Types.HasFlag(MailMessagePartTypes.BodyHtml)).ToList();

                    // HTML bodies win over plain bodies. A message with both an HTML and a plain
                    // part has only the HTML part indexed; the plain part is used only when no
                    // HTML body exists.
                    if (tmMailMessagePartToIndexExists.Count > 0)
                    {
                        mailMessagePartsToIndex.AddRange(tmMailMessagePartToIndexExists);
                    }
                    else
                    {
                        tmMailMessagePartToIndexExists = mailMessagePartToIndexExists.Where(p => p.Types.HasFlag(MailMessagePartTypes.Body)).ToList();
                        if (tmMailMessagePartToIndexExists.Count > 0)
                        {
                            mailMessagePartsToIndex.AddRange(tmMailMessagePartToIndexExists);
                        }
                    }

                    // Adds body parts that are also flagged Attachment, such as an attached text
                    // file, so their content is indexed too.
                    var indexOtherParts = mailMessagePartsNotDeleted.Except(mailMessagePartToIndexExists);
                    mailMessagePartsToIndex.AddRange(indexOtherParts);

                    if (mailMessagePartsToIndex.Count > 0)
                    {
                        foreach (var mailMessagePart in mailMessagePartsToIndex)
                        {
                            IndexMessagePartContent(messageId, mailMessagePart, indexDbContext);
                        }
                    }

                    // Every part flagged Attachment has its file name indexed, whether or not its
                    // content was indexed above.
                    var attachements = mailMessageParts.Where(p => p.SummaryId == messageId && p.Types.HasFlag(MailMessagePartTypes.Attachment)).ToList();
                    if (attachements.Count > 0)
                    {
                        foreach (var attachement in attachements)
                        {
                            IndexMessagePartFileName(messageId, attachement, indexDbContext);
                        }
                    }

                    transaction.Commit();
                }
            }

            // Runs after the commit, so subscribers only hear about messages whose index rows are
            // stored.
            var messages = GetMessages(new[] { messageId });
            ThreadSafeInvoke(messagesIndexed, new MailMessagesIndexed { Messages = messages });
        }

        /// <summary>
        /// Stores an empty subject when the summary row no longer exists, so the message still gets
        /// an index entry.
        /// </summary>
        private void IndexSubject(int messageId, MailAccountIndexDbContext indexDbContext)
        {
            string mailSubject = string.Empty;
            using (var accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                var mailSummary = accountDbContext.MailMessageSummaries.Where(m => m.Id == messageId).FirstOrDefault();
                if (mailSummary != null)
                {
                    mailSubject = mailSummary.Subject;
                }
            }
            indexDbContext.InsertMailMessageSubjectIndex(messageId, mailSubject);
        }

        private void IndexAddresses(int messageId, MailAccountIndexDbContext indexDbContext)
        {
            string mailFrom = string.Empty;
            string mailTo = string.Empty;
            string mailCc = string.Empty;
            string mailBcc = string.Empty;

            IEnumerable<MailMessageSummaryAddress> addresses;
            using (var accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                addresses = accountDbContext.MailMessageAddresses.GetBySummary(messageId);
            }

            // A Reply address is preferred over From as the sender to index.
            var address = addresses.FirstOrDefault(a => a.Type == MailMessageSummaryAddressTypes.Reply);
            if (address == null)
                address = addresses.FirstOrDefault(a => a.Type == MailMessageSummaryAddressTypes.From);

            if (address != null)
            {
                mailFrom = address.ToString();
            }

            var toAddresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.To);
            // Multiple recipients are joined with single spaces; with none of a type the result is
            // an empty string, and an empty row is still inserted.
            mailTo = string.Join(" ", toAddresses.Select(a => a.ToString()));
            var ccAdresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.Cc);
            mailCc = string.Join(" ", ccAdresses.Select(a => a.ToString()));
            var bccAdresses = addresses.Where(a => a.Type == MailMessageSummaryAddressTypes.Bcc);
            mailBcc = string.Join(" ", bccAdresses.Select(a => a.ToString()));

            indexDbContext.InsertMailMessageSenderIndex(messageId, mailFrom);
            indexDbContext.InsertMailMessageToIndex(messageId, mailTo);
            indexDbContext.InsertMailMessageCcIndex(messageId, mailCc);
            indexDbContext.InsertMailMessageBccIndex(messageId, mailBcc);
        }

        private void IndexMessagePartContent(int messageId, MailMessagePart mailMessagePart, MailAccountIndexDbContext indexDbContext)
        {
            string indexedContent = IndexHtml(mailMessagePart.Id);
            indexDbContext.InsertMailMessagePartContentIndex(messageId, mailMessagePart.Id, indexedContent);
        }

        private void IndexMessagePartFileName(int messageId, MailMessagePart mailMessagePart, MailAccountIndexDbContext indexDbContext)
        {
            indexDbContext.InsertMailPartFileNameIndex(messageId, mailMessagePart.Id, mailMessagePart.FileName);
        }

        /// <summary>
        /// Returns the searchable text of one part from the indexing service, or an empty string
        /// once the part has reached maxMessagePartIdFailures failures. Communication errors are
        /// rethrown so that IndexMessage does not commit.
        /// </summary>
        private string IndexHtml(int messagePartId)
        {
            string content = string.Empty; ;
            if (lastProcessId == 0)
            {
                // Records the service process id before the first request, so that a later failure
                // can tell whether the process has changed.
                lastProcessId = GetWorkerProcessId();
            }

            if (this.failedMessagePartInfo.GetNumerOfFailures(messagePartId) < maxMessagePartIdFailures)
            {
                var textPart = GetTextPart(messagePartId);
                try
                {
                    content = indexingServiceFactory.GetIndexingService().ProcessRequest(textPart.Text);
                }
                catch (EndpointNotFoundException exception)
                {
                    logger.LogException(exception);
                    ThredSleep(5000);
                    throw;
                }
                catch (CommunicationException)
                {
                    // Random.Next(10, 20) gives 10 to 19, so the pause lasts 1000 to 1900
                    // milliseconds, which gives a restarting service process time to appear.
                    ThredSleep(new Random().Next(maxMessagePartIdFailures, 20) * deleteBatchSize);
                    try
                    {
                        var currentProcessId = GetWorkerProcessId();
                        // A different process id means the service process restarted while
                        // handling this part. That counts as one failure for the part, so a part
                        // that keeps crashing the service is skipped after ten restarts.
                        if (currentProcessId != lastProcessId)
                        {
                            lastProcessId = currentProcessId;
                            this.failedMessagePartInfo.Add(messagePartId);
                        }
                    }
                    catch { }
                    throw;
                }
            }
            return content;
        }

        private int GetWorkerProcessId()
        {
            // GetProcessesByName expects a name without extension, so the configured name is
            // trimmed first; with no matching process the result is 0.
            string processName = Path.GetFileNameWithoutExtension(globalSettings.MailIndexerServiceProcessName);
            Process process = Process.GetProcessesByName(processName).FirstOrDefault();
            return process?.Id ?? 0;
        }

        private void ThredSleep(int milisecondsTime)
        {
            // Waits on the cancellation handle instead of sleeping, so deactivation ends the pause
            // at once.
            deactivationTokenSource.Token.WaitHandle.WaitOne(milisecondsTime);
        }

        private T RetryOperation<T>(Func<T> func, int numberOfRetries)
        {
            for (int retry = 0; retry < numberOfRetries - 1; retry++)
            {
                try
                {
                    return func.Invoke();
                }
                catch
                {
                    continue;
                }
            }
            return func.Invoke();
        }

        /// <summary>
        /// Chains the stored header stream and body stream so MimeKit parses them as one complete
        /// MIME entity. The result is null when the parsed entity is not a TextPart.
        /// </summary>
        private TextPart GetTextPart(int messagePartId)
        {
            TextPart retVal = null;
            using (var accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                using (ChainedStream mergedStream = new ChainedStream())
                {
                    using (Stream headerStream = accountDbContext.MailMessagePartHeaders.GetReadOnlyStream(messagePartId, "Content"))
                    using (Stream bodyStream = accountDbContext.MailMessagePartBodies.GetReadOnlyStream(messagePartId, "Content"))
                    {
                        mergedStream.Add(headerStream, false);
                        mergedStream.Add(bodyStream, false);
                        retVal = MimeEntity.Load(mergedStream) as TextPart;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Safe to call from any thread; it only sets the signal that the worker loop waits on.
        /// </summary>
        public void WakeUp()
        {
            wakeUpSignal.Set();
        }

        private IEnumerable<IMailMessageSummaryLight> GetMessages(IEnumerable<int> messageIds)
        {
            using (MailAccountDbContext accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                return accountDbContext.MailMessageSummariesLight.Where(m => messageIds.Contains(m.Id)).ToList();
            }
        }

        /// <summary>
        /// Add and remove take eventLock so that subscribers can change from other threads while
        /// the worker thread raises the event.
        /// </summary>
        public event EventHandler<MailMessagesIndexed> MessagesIndexed
        {
            add
            {
                lock (eventLock)
                {
                    messagesIndexed += value;
                }
            }
            remove
            {
                lock (eventLock)
                {
                    messagesIndexed -= value;
                }
            }
        }

        /// <summary>
        /// Raises the event with this indexer as sender when a handler is present. Handlers run on
        /// the worker thread, not on the UI dispatcher.
        /// </summary>
        private void ThreadSafeInvoke<T>(EventHandler<T> eventHandler, T eventArgs)
        {
            EventHandler<T> handler = null;
            lock (eventLock)
            {
                handler = eventHandler;
            }
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        public void Activate()
        {
            // Blocks the caller until activation completes.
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
        /// Does nothing unless the indexer is active. It cancels the token, waits for the worker
        /// thread to finish, and only then marks the indexer inactive and disposes the token
        /// source. With runAsync, the Join runs on a thread-pool thread so the UI thread is not
        /// blocked.
        /// </summary>
        public async Task DeactivateInternalAsync(bool runAsync)
        {
            uiDispatcher.VerifyAccess();

            if (activated.Value)
            {
                logger.Log(LogType.INFO, name + ": Deactivate...");
                deactivationTokenSource?.Cancel();
                if (runAsync)
                {
                    await Task.Run(() => { workerThread.Join(); });
                }
                else
                {
                    workerThread.Join();
                }

                subscriptions.Clear();

                activated.SetValue(false);
                deactivationTokenSource?.Dispose();
                logger.Log(LogType.INFO, name + ": Deactivate completed");
            }
        }

        /// <summary>
        /// Does nothing when already active. It always returns a completed task, because starting
        /// the thread does not wait for the first pass.
        /// </summary>
        public Task ActivateInternalAsync(bool runAsync)
        {
            uiDispatcher.VerifyAccess();

            if (!activated.Value)
            {
                // A fresh token source is needed on each activation, because deactivation cancels
                // and disposes the previous one.
                deactivationTokenSource = new CancellationTokenSource();
                activated.SetValue(true);
                logger.Log(LogType.INFO, name + ": Activating...");

                workerThread = new Thread(ThreadWorker);
                // A background thread does not keep the process alive at exit, even if Deactivate
                // was never called.
                workerThread.IsBackground = true;
                workerThread.Name = name;
                workerThread.Start();
                workerThread.Priority = ThreadPriority.Lowest;

                logger.Log(LogType.INFO, name + ": Activation Completed");
            }

            return Task.CompletedTask;
        }

        #region IDisposable

        /// <summary>
        /// Only valid while active: it reads the current token source, which is created on
        /// activation and disposed on deactivation.
        /// </summary>
        private CancellationToken DeactivationToken
        {
            get { return deactivationTokenSource.Token; }
        }

        private bool disposedValue;

        /// <summary>
        /// Releases only the wake-up signal, and only on explicit disposal; the finalizer path
        /// releases nothing.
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
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}

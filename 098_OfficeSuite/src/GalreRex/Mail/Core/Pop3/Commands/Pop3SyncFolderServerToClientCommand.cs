/*
 * Synchronizes a POP3 mailbox into the local cache. It lists the server's message UIDs, downloads
 * each one not yet stored, and saves it with its parts into a temporary folder. It then moves the
 * message to the account inbox and reports it if unseen. Afterwards it deletes messages from the
 * server and cache according to a fixed delete strategy, stamps the inbox sync time and announces
 * completion. Exceptions are logged and rethrown, and observers receive Idle when the command
 * ends, whether it succeeded or not.
 */
namespace OfficeSuite.Mail.Core.Pop3.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using MailKit;
    using MimeKit;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Storage.Data;
    using OfficeSuite.Mail.Storage.Entities;
    using OfficeSuite.Mail.Storage.Utils;
    using OfficeSuite.Storage.Data;
    using OfficeSuite.Storage.Interfaces;

    public class Pop3SyncFolderServerToClientCommand : Pop3Command
    {
        private readonly ILogger logger;
        private readonly IMailFolderStructure folderStructure;
        private readonly Pop3Connection pop3Connection;
        private readonly MailMessageUtils mailMessageUtils;
        private readonly MessagePartUtils messagePartUtils;
        private readonly IObserver<MailOperationStateChangedEventArgs> stateChangedObserver;
        private readonly IObserver<EventArguments.UnseenMessagesCreatedEventArgs> recentMessagesCreatedObserver;
        private readonly IObserver<Messages.FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObserver;
        private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;

        /// <summary>
        /// Collects ids across every run of this instance; a clone starts with an empty list.
        /// </summary>
        private readonly List<int> unseenMessageIds = new List<int>();

        public Pop3SyncFolderServerToClientCommand(ILogger logger, IMailFolderStructure folderStructure, IInboundConnection inboundConnection, MailMessageUtils mailMessageUtils, MessagePartUtils messagePartUtils, IDbContextFactory<MailAccountDbContext> accountDbContextFactory, IObserver<MailOperationStateChangedEventArgs> stateChangedObserver, IObserver<EventArguments.UnseenMessagesCreatedEventArgs> recentMessagesCreatedObserver, IObserver<Messages.FolderSynchronizationCompletedEventArgs> folderSynchronizationCompletedObserver)
            : base(inboundConnection)
        {
            this.logger = logger;
            this.folderStructure = folderStructure;
            // The connection must be a Pop3Connection; any other type leaves this field null.
            this.pop3Connection = inboundConnection as Pop3Connection;
            this.mailMessageUtils = mailMessageUtils;
            this.messagePartUtils = messagePartUtils;
            this.stateChangedObserver = stateChangedObserver;
            this.recentMessagesCreatedObserver = recentMessagesCreatedObserver;
            this.folderSynchronizationCompletedObserver = folderSynchronizationCompletedObserver;
            this.accountDbContextFactory = accountDbContextFactory;
        }

        public override bool CanBeCancelled => true;

        /// <summary>
        /// With the strategy set to Never, the deletion step builds an empty list, so nothing is
        /// removed from the server or the cache. AfterDays would remove messages older than
        /// DeleteMessagesOlderThanDays (15 days).
        /// </summary>
        private static readonly Pop3DeleteStrategyType DeleteStrategyType = Pop3DeleteStrategyType.Never;
        private static readonly int DeleteMessagesOlderThanDays = 15;

        /// <summary>
        /// The clone shares every dependency, including the same connection passed as the inbound
        /// connection, but gets its own unseen-id list.
        /// </summary>
        public override Organizer.Core.Interfaces.ISpoolerCommand Clone() =>
            new Pop3SyncFolderServerToClientCommand(
                this.logger,
                this.folderStructure,
                this.pop3Connection,
                this.mailMessageUtils,
                this.messagePartUtils,
                this.accountDbContextFactory,
                this.stateChangedObserver,
                this.recentMessagesCreatedObserver,
                this.folderSynchronizationCompletedObserver);

        public override object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            this.logger.Log(LogType.Information, $"Pop3SyncFolderServerToClientCommand: executing...");

            // Runs before the queries below, which use Single and need the root, inbox and temp
            // folders to exist.
            this.folderStructure.EnsureLocalFolders();

            try
            {
                // Local messages are matched to server messages only through Pop3Uid, so a server
                // without UIDL cannot be synchronized.
                if (!this.pop3Connection.SupportsUids)
                {
                    throw new NotSupportedException("POP3 mail servers that do not support UID are not supported.");
                }

                // The list follows the server's message order; a UID's position in it is the index
                // passed to GetMessage, GetMessageSize and DeleteMessage.
                IList<string> remoteUids = this.pop3Connection.GetMessageUids();

                List<string> localUids;
                List<string> remoteUidsToInsert;
                Folder inboxFolder;
                Folder tempFolder;

                DateTime? previousSyncDate;

                using (MailAccountDbContext dbContext = this.accountDbContextFactory.CreateReadOnly())
                {
                    localUids = dbContext.MailMessageSummaries
                        .Select(m => m.Pop3Uid)
                        .ToList();

                    // Except keeps the server order, drops UIDs already cached and removes
                    // duplicates, and Reverse starts the download from the last listed message.
                    // For example, remote [a,b,c,d] with local [b] gives [d,c,a].
                    remoteUidsToInsert = remoteUids
                        .Except(localUids)
                        .Reverse()
                        .ToList();

                    // Single throws if there is not exactly one account root, one inbox under it
                    // and one temp folder.
                    var rootFolder = dbContext.Folders.Where(EntityExpressions.IsAccountRoot).Single();

                    inboxFolder = dbContext.Folders
                        .Where(f => f.ParentFolderId == rootFolder.Id)
                        .Where(EntityExpressions.IsInbox)
                        .Single();

                    tempFolder = dbContext.Folders
                        .Where(EntityExpressions.IsTempFolder)
                        .Single();
                }

                // Maps each UID to its zero-based position, for example [a,b,c] gives a→0, b→1,
                // c→2. IndexOf returns the first occurrence, and ToDictionary throws if the server
                // lists a UID twice.
                var uidToIndexMapping = remoteUids
                    .ToDictionary(x => x, x => remoteUids.IndexOf(x));

                // Download new messages from the server
                if (remoteUidsToInsert.Count > 0)
                {
                    this.stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs()
                    {
                        State = MailOperationState.SyncingMessages,
                    });

                    foreach (var remoteUid in remoteUidsToInsert)
                    {
                        // Cancellation is checked before each message, so messages already
                        // downloaded and moved stay in the inbox.
                        gracefulToken.ThrowIfCancellationRequested();

                        var mimeMessage = this.pop3Connection.GetMessage(uidToIndexMapping[remoteUid]);
                        var messageSize = this.pop3Connection.GetMessageSize(uidToIndexMapping[remoteUid]);

                        // New messages are first stored in the temp folder, not the inbox.
                        var mailMessageSummary = Pop3EntityFactory.CreateMailMessageSummary(
                            tempFolder.Id, mimeMessage, remoteUid, messageSize);

                        this.mailMessageUtils.SaveCacheMessagesWithAddressesAndParts(new[] { mailMessageSummary });

                        // create parts metadata if client does not support bodystructure or did not fetch it for some reason
                        if (mailMessageSummary.MessageParts == null || mailMessageSummary.MessageParts.Count() == 0)
                        {
                            // Part metadata is built from the downloaded MIME message when the
                            // summary came without parts, and missing attachment file names are
                            // filled in before saving.
                            var metaInfo = this.messagePartUtils.CreateMessagePartMetadatas(mimeMessage).ToList();

                            this.messagePartUtils.PopulateMissingAttachmentFileNames(metaInfo);

                            this.messagePartUtils.SaveMessageParts(metaInfo, mailMessageSummary.Id);
                        }

                        // Move new message to user-visible folder
                        using (MailAccountDbContext dbContext = this.accountDbContextFactory.Create())
                        using (var transaction = dbContext.BeginTransaction())
                        {
                            // The move to the inbox happens only after the message and its parts
                            // are saved. If a step before this fails, the message stays in the
                            // temp folder.
                            dbContext.UpdateMessageFolderIdAndRemoteFolderId(inboxFolder.Id, new[] { mailMessageSummary.Id });
                            transaction.Commit();
                        }

                        // Each unseen message is recorded and announced separately. The event's
                        // SyncDate is the inbox's sync time from before this run, because it is
                        // updated only further below.
                        if (!mailMessageSummary.OriginalFlags.HasFlag(MailMessageFlags.Seen))
                        {
                            unseenMessageIds.Add(mailMessageSummary.Id);
                            recentMessagesCreatedObserver.OnNext(new EventArguments.UnseenMessagesCreatedEventArgs
                            {
                                DestinationFolderAttributes = MailFolderAttributes.Inbox,
                                MessageIds = new int[] { mailMessageSummary.Id },
                                SyncDate = inboxFolder.LastSyncDateUtc
                            });
                        }

                        mailMessageSummary = null;
                    }
                }

                // Captured before LastSyncDateUtc is overwritten, so the completion event can
                // report both the old and the new sync time.
                previousSyncDate = inboxFolder.LastSyncDateUtc;

                // Delete messages from server
                using (MailAccountDbContext dbContext = this.accountDbContextFactory.Create())
                {
                    List<string> uidsToDelete = new List<string>();

                    if (DeleteStrategyType == Pop3DeleteStrategyType.AfterDays)
                    {
                        // Cutoff is the current UTC time minus 15 days; cached messages dated
                        // earlier are selected.
                        var minDate = DateTime.UtcNow.AddDays(-DeleteMessagesOlderThanDays);
                        uidsToDelete = dbContext.MailMessageSummaries
                            .Where(m => m.UtcDate < minDate)
                            .Select(m => m.Pop3Uid)
                            .ToList();
                    }
                    else if (DeleteStrategyType == Pop3DeleteStrategyType.Always)
                    {
                        // Always deletes only the messages downloaded in this run.
                        uidsToDelete = remoteUidsToInsert;
                    }

                    // UIDs are turned into server indexes and deleted highest first; for example,
                    // UIDs at positions 1 and 4 are deleted as 4, then 1.
                    uidsToDelete
                        .Select(uid => uidToIndexMapping[uid])
                        .OrderByDescending(i => i)
                        .ToList()
                        .ForEach(index => this.pop3Connection.DeleteMessage(index));

                    // remove deleted messages from cache
                    dbContext.MailMessageSummaries
                        .Where(m => uidsToDelete.Contains(m.Pop3Uid) == true)
                        .Delete();

                    // update inbox LastSyncDateUtc
                    inboxFolder.LastSyncDateUtc = DateTime.UtcNow;
                    // The inbox entity was read through the read-only context and is attached here
                    // for update. Its new time also becomes the SyncDate in the completion event.
                    dbContext.Folders.Update(inboxFolder);
                }

                // Notify that folder has been synchronized
                this.folderSynchronizationCompletedObserver
                .OnNext(new Messages.FolderSynchronizationCompletedEventArgs()
                {
                    FolderId = inboxFolder.Id,
                    MailFolderAttributes = inboxFolder.FolderAttributes,
                    UnseenMessageIds = unseenMessageIds,
                    PreviousSyncDate = previousSyncDate,
                    SyncDate = inboxFolder.LastSyncDateUtc
                });
            }
            catch (Exception exc)
            {
                // Rethrowing lets the spooler see the failure; the finally block still reports
                // Idle.
                this.logger.LogException(exc);
                throw;
            }
            finally
            {
                this.stateChangedObserver.OnNext(new MailOperationStateChangedEventArgs()
                {
                    State = MailOperationState.Idle,
                });
            }

            // This command produces no result value.
            return null;
        }
    }
}

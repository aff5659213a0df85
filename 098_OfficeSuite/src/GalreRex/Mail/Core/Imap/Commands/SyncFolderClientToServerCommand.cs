/*
 * Pushes local changes in one cached mail folder up to its IMAP folder. ExecuteInternal loads the
 * folder row only when the database marks it dirty. It then resolves the matching remote folder,
 * opens it read-write, and continues only if the server's UIDVALIDITY equals the cached value.
 * Three passes follow in a fixed order: upload messages marked for append, store added and removed
 * flag bits, then expunge messages whose original flags include Deleted. Each pass opens its own
 * short-lived database context, and an ImapCommandException in one batch is logged and reported to
 * the activity observer so the remaining batches still run.
 */
using MailKit;
using MailKit.Net.Imap;
using MailKit.Search;
using MimeKit;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Imap.Utils;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Utils;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    internal class SyncFolderClientToServerCommand : ImapCommand
    {
        private readonly ILogger logger;
        private readonly ImapFolderUtils imapFolderUtils;
        private readonly ImapConnection imapConnection;
        private readonly int folderId;
        private readonly IObserver<ActivityInfo> activityObserver;
        private readonly IMimeMessageBuilder mimeMessageBuilder;
        private readonly IDbContextFactory<MailAccountDbContext> accountDbContextFactory;

        public SyncFolderClientToServerCommand(
            int folderId,
            IObserver<ActivityInfo> activityObserver,
            ILogger logger,
            ImapFolderUtils imapFolderUtils,
            IDbContextFactory<MailAccountDbContext> accountDbContextFactory,
            IInboundConnection connection,
            IMimeMessageBuilder mimeMessageBuilder)
            : base(connection)
        {
            this.logger = logger;
            this.imapFolderUtils = imapFolderUtils;
            // The `as` cast leaves this field null when the connection is not an ImapConnection;
            // it is passed on to GetRemoteFolder as is.
            this.imapConnection = connection as ImapConnection;
            this.folderId = folderId;
            this.activityObserver = activityObserver;
            this.mimeMessageBuilder = mimeMessageBuilder;
            this.accountDbContextFactory = accountDbContextFactory;
        }

        public override object ExecuteInternal(CancellationToken gracefulToken, CancellationToken shutdownToken)
        {
            Folder cacheFolder = null;

            using (var accountDbContext = accountDbContextFactory.CreateReadOnly())
            {
                // A folder that is not dirty leaves cacheFolder null, so the whole command does
                // nothing and returns null.
                if (accountDbContext.IsFolderDirty(folderId))
                {
                    cacheFolder = accountDbContext.Folders.Where(f => f.Id == this.folderId).SingleOrDefault();
                }
            }

            if (cacheFolder != null)
            {
                logger?.Log(LogType.Info, $"Executing client -> server synchronization for cache folder {cacheFolder?.Name}. Dirty = true");
                var remoteFolder = this.imapFolderUtils.GetRemoteFolder(this.imapConnection, cacheFolder, gracefulToken) as RemoteFolder;
                // A folder the server lists with the NonExistent attribute cannot be selected, so
                // it is skipped like a missing one.
                if (remoteFolder != null && !remoteFolder.Attributes.HasFlag(FolderAttributes.NonExistent))
                {
                    if (!remoteFolder.IsOpen)
                    {
                        // Read-write access is required because every pass changes the mailbox:
                        // APPEND, STORE and EXPUNGE.
                        remoteFolder.Open(FolderAccess.ReadWrite);
                    }

                    if (remoteFolder.IsOpen)
                    {
                        // Cached UniqueIds are only valid under the UIDVALIDITY they were recorded
                        // with. On a mismatch nothing is sent, since those UIDs could point at
                        // different messages.
                        if (remoteFolder.UidValidity == (uint)cacheFolder.UidValidity)
                        {
                            this.SyncMessagesClientToServer(cacheFolder, remoteFolder, shutdownToken);
                        }
                        else
                        {
                            this.logger.Log(LogType.Info, "UIDValidity mismatch for folder name " + remoteFolder?.Name);
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Each pass queries the database afresh, so rows changed by an earlier pass (new UIDs,
        /// cleared Append markers) are seen by the later ones.
        /// </summary>
        private void SyncMessagesClientToServer(Folder cacheFolder, IMailFolder remoteFolder, CancellationToken shutdownToken = default(CancellationToken))
        {
            this.ExecuteAppendCommands(remoteFolder, cacheFolder, shutdownToken);
            this.ExecuteFlagCommands(remoteFolder, cacheFolder, shutdownToken);
            this.ExecuteDeleteCommands(remoteFolder, cacheFolder, shutdownToken);
        }

        private void ExecuteDeleteCommands(IMailFolder remoteFolder, Folder cacheFolder, CancellationToken shutdownToken = default(CancellationToken))
        {
            IEnumerable<long> uniqueIds;

            using (var accountDbContext = this.accountDbContextFactory.CreateReadOnly())
            {
                // The bitwise test keeps any remote message in this folder whose OriginalFlags has
                // the Deleted bit, whatever other bits are set. The query only reads; the local
                // rows are left unchanged here.
                uniqueIds = accountDbContext.MailMessageSummaries
                    .Where(EntityExpressions.RemoteMessage)
                    .Where(m => m.RemoteFolderId == cacheFolder.Id && ((int)m.OriginalFlags & (int)MessageFlags.Deleted) > 0)
                    .Select(m => m.UniqueId)
                    .ToList();
            }

            if (uniqueIds.Count() > 0)
            {
                try
                {
                    // The UIDs are stored as long and narrowed to uint, the IMAP UID width.
                    // Passing an explicit UID set limits the expunge to these messages, not every
                    // \Deleted message in the mailbox.
                    remoteFolder.Expunge(uniqueIds.Select(m => new UniqueId((uint)m)).ToList(), shutdownToken);
                }
                catch (ImapCommandException ex)
                {
                    this.logger.Log(LogType.Error, "remoteFolder.Expunge:" + ex.Message);
                    this.activityObserver.OnNext(new ActivityInfo(Activity.SynchronizingFolder, ActivityType.Error, new[] { remoteFolder?.FullName ?? "" }, ex.Message ?? ""));
                }
            }
        }

        private void ExecuteFlagCommands(IMailFolder remoteFolder, Folder cacheFolder, CancellationToken shutdownToken = default(CancellationToken))
        {
            IGrouping<int, MailMessageSummary>[] setFlagCommands, clearFlagCommands;

            using (var accountDbContext = this.accountDbContextFactory.Create())
            using (accountDbContext.BeginTransaction())
            {
                // ModifiedFlagsBits packs two masks: the low 16 bits are flags to add and the high
                // 16 bits are flags to remove. Grouping by the masked value turns each distinct
                // combination into one STORE for all messages that share it.
                setFlagCommands = accountDbContext.MailMessageSummaries
                    .Where(EntityExpressions.RemoteMessage)
                    .Where(m => m.RemoteFolderId == cacheFolder.Id && (m.ModifiedFlagsBits & 0xffff) != 0)
                    .ToList()
                    .GroupBy(m => m.ModifiedFlagsBits & 0x0000ffff)
                    .ToArray();

                // Example: ModifiedFlagsBits 0x00020001 lands in the set group keyed 0x0001 and in
                // the clear group keyed 0x00020000. The same row can appear in both arrays.
                clearFlagCommands = accountDbContext.MailMessageSummaries
                    .Where(EntityExpressions.RemoteMessage)
                    .Where(m => m.RemoteFolderId == cacheFolder.Id && (m.ModifiedFlagsBits & 0xffff0000) != 0)
                    .ToList()
                    .GroupBy(m => m.ModifiedFlagsBits & unchecked((int)0xffff0000))
                    .ToArray();
            }

            foreach (var setFlagCommand in setFlagCommands)
            {
                var flags = (MessageFlags)(setFlagCommand.Key & 0x0000ffff);
                var serverMessageIds = setFlagCommand.Select(item => new UniqueId((uint)item.UniqueId)).ToList();

                try
                {
                    // The `true` argument asks for a silent STORE, so the server does not send
                    // back the updated flags for each message.
                    remoteFolder.AddFlags(serverMessageIds, flags, true, shutdownToken);
                }
                catch (ImapCommandException ex)
                {
                    this.logger.Log(LogType.Error, "remoteFolder.AddFlags:" + ex.Message);
                    this.activityObserver.OnNext(new ActivityInfo(Activity.SynchronizingFolder, ActivityType.Error, new[] { remoteFolder?.FullName ?? "" }, ex.Message ?? ""));
                }
            }

            foreach (var clearFlagCommand in clearFlagCommands)
            {
                // Shifting the clear key right by 16 moves the mask back into flag positions:
                // 0x00020000 becomes 0x0002.
                var flags = (MessageFlags)(clearFlagCommand.Key >> 16);
                var serverMessageIds = clearFlagCommand.Select(item => new UniqueId((uint)item.UniqueId)).ToList();

                try
                {
                    remoteFolder.RemoveFlags(serverMessageIds, flags, true, shutdownToken);
                }
                catch (ImapCommandException ex)
                {
                    this.logger.Log(LogType.Error, "remoteFolder.RemoveFlags:" + ex.Message);
                    this.activityObserver.OnNext(new ActivityInfo(Activity.SynchronizingFolder, ActivityType.Error, new[] { remoteFolder?.FullName ?? "" }, ex.Message ?? ""));
                }
            }

            // The local flag rows are written only after all server calls, in one committed
            // transaction. They are addressed by database Id, not by UID.
            using (var accountDbContext = accountDbContextFactory.Create())
            using (var trans = accountDbContext.BeginTransaction())
            {
                foreach (var setFlagCommand in setFlagCommands)
                {
                    var flags = (MessageFlags)(setFlagCommand.Key & 0x0000ffff);
                    accountDbContext.UpdateMessageFlagsWithSetFlags(setFlagCommand.Select(g => g.Id), flags);
                }


                foreach (var clearFlagCommand in clearFlagCommands)
                {
                    var flags = (MessageFlags)(clearFlagCommand.Key >> 16);
                    accountDbContext.UpdateMessageFlagsWithClearFlags(clearFlagCommand.Select(g => g.Id), flags);
                }

                trans.Commit();
            }
        }

        private void ExecuteAppendCommands(IMailFolder remoteFolder, Folder cacheFolder, CancellationToken shutdownToken = default(CancellationToken))
        {
            IEnumerable<MailMessageSummary> appendingSummaries = null;

            using (var accountDbContext = this.accountDbContextFactory.Create())
            using (var trans = accountDbContext.BeginTransaction())
            {
                // Candidates are selected by FolderId with the Append marker set, in ascending Id
                // order, so uploads happen in that order.
                appendingSummaries = accountDbContext.MailMessageSummaries.Where(m => m.FolderId == cacheFolder.Id && m.Append == true).OrderBy(m => m.Id).ToList();
                foreach (var appendItem in appendingSummaries)
                {
                    // The Append marker is cleared here only for messages already on the server.
                    // The others keep it until their upload succeeds, so a later run retries them.
                    appendItem.Append = appendItem.UniqueId == 0;
                }

                // This commit happens before any upload. Rows that already have a UID lose their
                // marker permanently, even if the loop below stops partway.
                accountDbContext.MailMessageSummaries.Update(appendingSummaries);

                trans.Commit();
            }


            foreach (var appendingItem in appendingSummaries)
            {
                // A UniqueId of 0 means the server has never assigned this message a UID, so it
                // still needs uploading.
                if (appendingItem.UniqueId == 0)
                {
                    // Starting from an empty name lets the finally block's File.Exists check
                    // return false when WriteToFile never ran.
                    var temporaryFileName = string.Empty;
                    try
                    {

                        MailMessageSummary fullMessage;
                        using (var accountDbContext = this.accountDbContextFactory.Create())
                        {
                            // The row is reloaded by Id in a fresh context; this copy is the one
                            // updated and saved after the upload.
                            fullMessage = accountDbContext.MailMessageSummaries.Get(appendingItem.Id);
                        }

                        // The builder renders the stored message to a temporary MIME file, which
                        // MimeKit parses back into a MimeMessage for APPEND.
                        temporaryFileName = mimeMessageBuilder.WriteToFile(appendingItem.Id);
                        var remoteMessage = MimeMessage.Load(temporaryFileName);
                        UniqueId? uid = null;
                        try
                        {
                            // MailKit returns a UID here only when the server reports it (UIDPLUS
                            // APPENDUID); otherwise uid stays null and the search fallback below
                            // is used.
                            uid = remoteFolder.Append(remoteMessage, fullMessage.CombinedFlags, shutdownToken);
                            fullMessage.MessageId = remoteMessage.MessageId;
                            fullMessage.RemoteFolderId = cacheFolder.Id;
                        }
                        catch (ImapCommandException ex)
                        {
                            logger?.Log(LogType.Error, $"remoteFolder.Append failed for message with Id:{fullMessage.Id}, Server message: {ex.Message}");
                            this.activityObserver.OnNext(new ActivityInfo(Activity.UploadingSentMessage, ActivityType.Error, new[] { remoteFolder?.FullName ?? "" }, ex.Message ?? ""));
                            // After a failed append the row keeps Append = true from the earlier
                            // commit, so a later run retries it. The finally block still deletes
                            // the temporary file.
                            continue;
                        }

                        if (uid.HasValue)
                        {
                            fullMessage.UniqueId = uid.Value.Id;
                        }
                        else
                        {
                            // Without a returned UID, the message is located by its Message-ID
                            // header. Because IMAP UIDs only grow, the highest match is taken: if
                            // UIDs 41 and 57 match, 57 is stored.
                            IList<UniqueId> uids = remoteFolder.Search(SearchQuery.HeaderContains("Message-ID", remoteMessage.MessageId), shutdownToken);
                            if (uids.Count > 0)
                            {
                                fullMessage.UniqueId = uids.OrderByDescending(foundUid => foundUid.Id).First().Id;
                                logger?.Log(LogType.Info, $"BaseFolderSynchronizationStrategy.ExecuteAppendCommands: {ImapCapabilities.UidPlus} is not supported but we found the appended message.ID:{fullMessage.Id} UniqueID:{fullMessage.UniqueId}");
                            }
                            else //the append operation failed
                            {
                                //Delete the appended message from database
                                using (var accountDbContext = this.accountDbContextFactory.Create())
                                {
                                    // When the search finds nothing, the local message row is
                                    // deleted rather than left marked for another append.
                                    accountDbContext.MailMessageSummaries.Delete(new Query<MailMessageSummary>().Where(m => m.Id == fullMessage.Id));

                                    //Update highest mod sequence because the change above changes the modseq
                                    cacheFolder.HighestModSeq = 0;
                                    accountDbContext.Folders.Update(cacheFolder);
                                }

                                continue;
                            }
                        }


                        using (var accountDbContext = this.accountDbContextFactory.Create())
                        {
                            // The cleared marker is saved together with the UniqueId, MessageId
                            // and RemoteFolderId set above, in a single update.
                            fullMessage.Append = false;
                            accountDbContext.MailMessageSummaries.Update(fullMessage);
                        }
                    }
                    finally
                    {
                        try
                        {
                            // This cleanup runs on success, on `continue` and on exceptions. A
                            // failure while deleting the file is only logged, so it never replaces
                            // the outcome of the upload.
                            if (File.Exists(temporaryFileName))
                            {
                                File.Delete(temporaryFileName);
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.LogException(ex);
                        }
                    }
                }
                else
                {
                    // Rows still carrying Append with a nonzero UniqueId were already on the
                    // server; they are not sent again.
                    logger?.Log(LogType.Debug, "Message with Append flag has UniqueId");
                }
            }
        }
    }
}

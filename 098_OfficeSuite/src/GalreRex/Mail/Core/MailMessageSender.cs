/*
 * Sends the messages waiting in the local Outbox over SMTP. Under a per-instance lock it connects
 * if needed and reads the Outbox summaries that are not listed as failed. For each one it writes
 * the stored message to a temporary .eml file, loads it with MimeKit, sends it and deletes the
 * file. A sent message is moved to the Sent folder, flagged for append, when the account setting
 * allows; otherwise it is deleted locally. A failed one is recorded in FailedOutboxMessages so
 * later runs skip it, and the connection is closed at the end of every run.
 */
namespace OfficeSuite.Mail.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using MailKit;
    using MailKit.Net.Imap;
    using MailKit.Net.Pop3;
    using MailKit.Net.Smtp;
    using MimeKit;
    using OfficeSuite.Framework;
    using OfficeSuite.Mail.Common;
    using OfficeSuite.Mail.Common.Enums;
    using OfficeSuite.Mail.Core.Enums;
    using OfficeSuite.Mail.Core.Imap;
    using OfficeSuite.Mail.Core.Interfaces;
    using OfficeSuite.Mail.Core.Messages;
    using OfficeSuite.Mail.Core.Mime;
    using OfficeSuite.Mail.Storage.Data;
    using OfficeSuite.Mail.Storage.Entities;
    using OfficeSuite.Mail.Storage.Utils;
    using OfficeSuite.Organizer.Core.ServiceInterfaces;
    using OfficeSuite.Storage.Data;
    using OfficeSuite.Storage.Interfaces;
    using Folder = OfficeSuite.Mail.Storage.Entities.Folder;

    #region Interface

    public interface IMailMessageSender
    {
        void SendOutboxMessages(CancellationToken cancellationToken = default);
    }

    #endregion

    public class MailMessageSender : IMailMessageSender
    {
        private readonly IDbContextFactory<MailAccountDbContext> storageFactory;
        private readonly ILogger logger;
        private readonly IOutboundConnection outboundConnection;
        private readonly IMimeMessageBuilder mimeMessageBuilder;
        private readonly IObserver<ActivityInfo> activityObserver;
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IFolderStructure folderStructure;
        /// <summary>
        /// Serializes SendOutboxMessages on this instance, so two runs cannot read the same Outbox
        /// list and send the same messages, or disconnect each other mid-send.
        /// </summary>
        private object syncRoot = new object();

        public MailMessageSender(
            IDbContextFactory<MailAccountDbContext> storageFactory,
            ILogger logger,
            IOutboundConnection outboundConnection,
            IMimeMessageBuilder mimeMessageBuilder,
            IObserver<ActivityInfo> activityObserver,
            IAccountSettingsService accountSettingsService,
            IFolderStructure folderStructure)
        {
            this.storageFactory = storageFactory;
            this.logger = logger;
            this.outboundConnection = outboundConnection;
            this.mimeMessageBuilder = mimeMessageBuilder;
            this.activityObserver = activityObserver;
            this.accountSettingsService = accountSettingsService;
            this.folderStructure = folderStructure;
        }

        public void SendOutboxMessages(CancellationToken cancellationToken = default)
        {
            IEnumerable<MailMessageSummary> outboxMessges;

            lock (this.syncRoot)
            {
                // The finally below disconnects on every exit, including a failed Connect, an
                // empty Outbox or a thrown cancellation.
                try
                {
                    // SMTP connection
                    if (this.outboundConnection.Status != RemoteConnectionStatus.Authenticated)
                    {
                        // Connect receives a default token, so the caller's cancellationToken does
                        // not interrupt connecting.
                        this.outboundConnection.Connect(default);
                    }

                    // Check again, in case connection had an error
                    if (this.outboundConnection.Status == RemoteConnectionStatus.Authenticated)
                    {
                        // Starts empty so that a missing Outbox folder results in nothing being
                        // sent.
                        outboxMessges = Enumerable.Empty<MailMessageSummary>();

                        // Filter out messages that already have been tried to send and the sending was failed
                        using (var storage = this.storageFactory.CreateReadOnly())
                        {
                            // Get the outbox folder to make sure it exists
                            var outboxFolder = storage.Folders.Where(EntityExpressions.IsOutbox).SingleOrDefault();

                            // The SingleOrDefault above throws if more than one folder matches;
                            // with no match, only an error is logged and nothing is sent.
                            if (outboxFolder != null)
                            {
                                // Failed ids are loaded into a list and used in the Where filter,
                                // and the result is materialized with ToList before the read-only
                                // context is disposed. Example: failed ids {7, 9} and Outbox ids
                                // 5, 7, 8 leave 5 and 8 to send.
                                var failedOutboxMessageIds = storage.FailedOutboxMessages.Get(Query.All<FailedOutboxMessage>())
                                    .Select(m => m.Id).ToList();

                                // Only selecting IDs is not supported by the SQL extension
                                outboxMessges = storage.MailMessageSummaries
                                    .Where(m => m.FolderId == outboxFolder.Id && failedOutboxMessageIds.Contains(m.Id) == false)
                                    .ToList();
                            }
                            else
                            {
                                this.logger.Log(LogType.Error, "OutgoingMailService.SendOutboxMessages: Outbox folder missing.");
                            }
                        }

                        if (outboxMessges.Count() > 0)
                        {
                            // Makes sure local folders exist before any message is moved to the
                            // Sent folder below; skipped when there is nothing to send.
                            this.folderStructure.EnsureLocalFolders();

                            foreach (var mailMessage in outboxMessges)
                            {
                                // Cancellation between messages leaves the earlier messages
                                // already sent and moved or deleted; the finally still
                                // disconnects.
                                cancellationToken.ThrowIfCancellationRequested();

                                bool successfulUpload = false;
                                var tempFilePath = string.Empty;
                                MimeMessage mimeMessage = null;

                                // Read the raw message from the database, save it as an .eml file
                                // and send it using MailKit
                                try
                                {
                                    // A failure while writing the file, loading it or sending
                                    // lands in the catch below and marks the message as failed.
                                    tempFilePath = this.mimeMessageBuilder.WriteToFile(mailMessage.Id);
                                    mimeMessage = MimeMessage.Load(tempFilePath);

                                    this.outboundConnection.Send(mimeMessage, default);
                                    successfulUpload = true;
                                }
                                catch (Exception e)
                                {
                                    this.logger.Log(LogType.Error, string.Format("MailMessageSender.Send: {0}", e.Message));
                                    this.activityObserver.OnNext(new ActivityInfo(Activity.MessageSendFailed, ActivityType.Error,
                                        string.Format("{0}", e.Message)));
                                }
                                finally
                                {
                                    // Runs after both success and failure, so no temporary .eml
                                    // copy is left behind; if WriteToFile threw, tempFilePath
                                    // never received a path.
                                    if (System.IO.File.Exists(tempFilePath))
                                    {
                                        System.IO.File.Delete(tempFilePath);
                                    }
                                }

                                if (successfulUpload)
                                {
                                    if (this.CanAppendCopiesOfSentMails())
                                    {
                                        this.AppendMessageToSentFolder(mailMessage);
                                    }
                                    else
                                    {
                                        // Without appending, the sent message is removed from
                                        // local storage, which also takes it out of the Outbox.
                                        using (var storage = this.storageFactory.Create())
                                        {
                                            storage.MailMessageSummaries.Delete(mailMessage);
                                        }
                                    }
                                }
                                else
                                {
                                    // Recorded by message id, so the failed-id filter above
                                    // excludes it from every later run.
                                    this.AddToFailedOutboxMessages(mailMessage.Id);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the connection is still not authenticated after the connect
                        // attempt; the Outbox is left untouched.
                        this.logger.Log(LogType.Error, "MailMessageSender.Send: SMTP Authentication failed, messages will not be sent.");
                    }
                }
                finally
                {
                    // SMTP disconnection
                    this.outboundConnection.Disconnect();
                }
            }
        }

        /// <summary>
        /// Moves a sent summary into the first Sent folder, sets Append and the Seen flag, clears
        /// CopyOf and saves it. With no Sent folder the summary is deleted instead, because leaving
        /// it in the Outbox without a failed mark would send it again on the next run.
        /// </summary>
        private void AppendMessageToSentFolder(MailMessageSummary mailMessage)
        {
            using (var storage = this.storageFactory.Create())
            {
                // Getting a new "Sent" folder because the copy will be uploaded to that
                var sentFolderId = storage.Folders.Where(EntityExpressions.IsSentFolder).FirstOrDefault()?.Id;

                if (sentFolderId.HasValue)
                {
                    mailMessage.FolderId = sentFolderId.Value;
                    mailMessage.Append = true;
                    mailMessage.SetFlags(MailMessageFlags.Seen);
                    mailMessage.CopyOf = null;

                    storage.MailMessageSummaries.Update(mailMessage);
                }
                else
                {
                    storage.MailMessageSummaries.Delete(mailMessage);
                }
            }
        }

        /// <summary>
        /// Read from account settings on every call, so a change applies to the next message sent.
        /// </summary>
        private bool CanAppendCopiesOfSentMails()
        {
            return this.accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.CanAppendToSentFolder);
        }

        /// <summary>
        /// Uses the message id as the row id, which is the id compared in the failed-id filter of
        /// SendOutboxMessages.
        /// </summary>
        private void AddToFailedOutboxMessages(int messageId)
        {
            using (var storage = this.storageFactory.Create())
            {
                var failedOutboxMessage = new FailedOutboxMessage()
                {
                    Id = messageId,
                }; 

                storage.FailedOutboxMessages.Insert(failedOutboxMessage);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    /// <summary>
    /// An abstract base class for the repositories that copy sets of records between tables. 
    /// </summary>
    public abstract class BaseCopyRepository
    {
        /// <summary>
        /// Instance of the current underlying query executor.
        /// </summary>
        protected readonly IDbQueryExecutor queryExecutor;

        /// <summary>
        /// The current settings instance.
        /// </summary>
        protected readonly IGlobalSettings settings;

        /// <summary>
        /// Observer for email messages. 
        /// Used to notify all subscribers about the changes in email messages.
        /// </summary>
        protected readonly IObserver<MailMessagesEventArgs> mailMessagesObserver;

        /// <summary>
        /// Creates a new instance of the <see cref="BaseCopyRepository"/> class.
        /// </summary>
        public BaseCopyRepository (IDbQueryExecutor queryExecutor, IGlobalSettings settings, IObserver<MailMessagesEventArgs> mailMessagesObserver)
        {
            this.queryExecutor = queryExecutor;
            this.mailMessagesObserver = mailMessagesObserver;
            this.settings = settings;
        }

        /// <summary>
        /// Copies a <see cref="MailMessageSummary"/> to a new record and returns its new id.
        /// </summary>
        public int CopyMailMessageSummary (int summaryId, int destinationFolderId)
        {
            // Stays 0 only if the copy throws before assigning, and then the exception propagates,
            // so callers never see 0 as a result.
            int newSummaryId = 0;

            // Each public entry point creates and disposes its own preparer, so prepared commands
            // never outlive one call.
            using (CopyCommandPreparer commandPreparer = CreateCopyCommandPreparer())
            {
                newSummaryId = CopyMailMessageSummary(commandPreparer, summaryId, destinationFolderId);
            }

            return newSummaryId;
        }

        /// <summary>
        /// Copies a <see cref="MailMessageSummary"/> and all dependent <see cref="MailMessageSummaryAddress"/> records.
        /// </summary>
        public int CopyMailMessageSummaryAndAddresses (int messageId, int destinationFolderId)
        {
            int newSummaryId = 0;

            using (CopyCommandPreparer commandPreparer = CreateCopyCommandPreparer())
            {
                newSummaryId = CopyMailMessageSummaryAndAddresses(commandPreparer, messageId, destinationFolderId);
            }

            return newSummaryId;
        }

        /// <summary>
        /// The summary must be copied first because each address copy needs the new summary id as
        /// its parent.
        /// </summary>
        private int CopyMailMessageSummaryAndAddresses (CopyCommandPreparer commandPreparer, int originalId, int destinationFolderId)
        {
            // Copy target summary and the addresses.
            int newSummaryId = this.CopyMailMessageSummary(commandPreparer, originalId, destinationFolderId);
            // The id list is read in full before any insert, so the new address rows never show up
            // in the loop over the original's addresses.
            foreach (int addrId in GetMailMessageSummaryAddressIds(commandPreparer, originalId))
            {
                this.CopyMailMessageSummaryAddress(commandPreparer, addrId, newSummaryId);
            }

            return newSummaryId;
        }

        private int CopyMailMessageSummary (CopyCommandPreparer commandPreparer, int originalId, int destinationFolderId)
        {
            // ExecuteScalar returns the new row id boxed as a long, so it is unboxed to long
            // before narrowing to int; a direct int cast would throw.
            return (int)(long)commandPreparer.GetCopyMailMessageSummaryPreparedCommand(originalId, destinationFolderId).ExecuteScalar();
        }

        /// <summary>
        /// The preparer argument is not used here; the query goes through the shared executor.
        /// </summary>
        private IEnumerable<int> GetMailMessageSummaryAddressIds(CopyCommandPreparer commandPreparer, int summaryId)
        {
            // Want to use an existing CommandPreparer but we don't have a corresponding 
            // QueryCommandPrepared version in this class. Just use plain sql. 
            string sql = string.Format($"SELECT {nameof(MailMessageSummaryAddress.Id)} FROM {nameof(MailMessageSummaryAddress)} WHERE {nameof(MailMessageSummaryAddress.SummaryId)} = {summaryId};");

            return queryExecutor.ExecuteSqlQuery<int>(sql).ToList();
        }

        private void CopyMailMessageSummaryAddress(CopyCommandPreparer commandPreparer, int originalId, int newSummaryId)
        {
            commandPreparer.GetCopyMailMessageSummaryAddressPreparedCommand(originalId, newSummaryId).ExecuteNonQuery();
        }

        /// <summary>
        /// Copies an entity form the <see cref="MailMessagePartHeader"/>.
        /// </summary>
        public void CopyMailMessagePartHeader(int sourceHeaderId, int targetHeaderId)
        {
            using (CopyCommandPreparer commandPreparer = CreateCopyCommandPreparer())
            {
                this.CopyMailMessagePartHeader(commandPreparer, sourceHeaderId, targetHeaderId);
            }
        }

        /// <summary>
        /// Copies an entity form the <see cref="MailMessagePartBody"/>.
        /// </summary>
        public void CopyMailMessagePartBody(int sourceBodyId, int targetBodyId)
        {
            using (CopyCommandPreparer commandPreparer = CreateCopyCommandPreparer())
            {
                this.CopyMailMessagePartBody(commandPreparer, sourceBodyId, targetBodyId);
            }
        }

        /// <summary>
        /// Returns the scalar from the copy command; public callers discard it.
        /// </summary>
        private int CopyMailMessagePartHeader(CopyCommandPreparer commandPreparer, int originalId, int newHeaderId)
        {
            return (int)(long)commandPreparer.GetCopyMailMessagePartHeaderPreparedCommand(originalId, newHeaderId).ExecuteScalar();
        }

        private int CopyMailMessagePartBody(CopyCommandPreparer commandPreparer, int originalId, int newBodyId)
        {
            return (int)(long)commandPreparer.GetCopyMailMessagePartBodyPreparedCommand(originalId, newBodyId).ExecuteScalar();
        }

        /// <summary>
        /// Copies multiple <see cref="MailMessageSummary" />s, <see cref="MailMessageSummaryAddress"/>es, <see cref="MailMessagePart" /> and <see cref="MailMessagePartHeader" />.
        /// </summary>
        public IEnumerable<int> CopyMailMessageSummariesFull(IEnumerable<int> messageIds, int destinationFolderId, bool copyAttachments)
        {
            List<int> newIds = new List<int>();

            // All messages are copied in one transaction, so a failure on any message rolls back
            // every copy made so far. An empty id list commits nothing and returns an empty list.
            using (DbContextTransaction transaction = queryExecutor.BeginTransaction())
            {
                using (CopyCommandPreparer commandPreparer = CreateCopyCommandPreparer())
                {
                    foreach (var messageId in messageIds)
                    {
                        // Results keep the order of messageIds, so newIds[i] is the copy of the
                        // i-th source message.
                        newIds.Add(CopyMailMessageSummaryFull(commandPreparer, messageId, destinationFolderId, copyAttachments));
                    }

                    // Commit happens inside the preparer's scope, before its commands are
                    // disposed.
                    transaction.Commit();
                }
            }

            return newIds;
        }

        private int CopyMailMessageSummaryFull (CopyCommandPreparer commandPreparer, int originalId, int destinationFolderId, bool copyAttachments)
        {
            // Copy target summary, addresses and parts.
            int newSummaryId = this.CopyMailMessageSummary(commandPreparer, originalId, destinationFolderId);

            // Copy addresses. 
            foreach (int addrId in GetMailMessageSummaryAddressIds(commandPreparer, originalId))
            {
                this.CopyMailMessageSummaryAddress(commandPreparer, addrId, newSummaryId);
            }

            IEnumerable<int> messagePartIds;

            // When forwarding or splitting card, copy attachments too
            if (copyAttachments)
            {
                messagePartIds = GetAllMailMessagePartIds(originalId);
            } else {
                // When replying, copy everything except attachments.
                messagePartIds = GetMailMessagePartIdsExceptAttachments(originalId);
            }

            // For each part, the part row must exist before its header and body are copied,
            // because both are keyed by the new part id.
            foreach(int partId in messagePartIds)
            {
                int newmessagePartId = this.CopyMailMessagePart(commandPreparer, partId, newSummaryId);
                // The source part id is passed as the original header id; this works because
                // headers and bodies are keyed by PartId.
                this.CopyMailMessagePartHeader(commandPreparer, partId, newmessagePartId);
                this.CopyMailMessagePartBody(commandPreparer, partId, newmessagePartId);
            }

            return newSummaryId;
        }

        private IEnumerable<int> GetAllMailMessagePartIds(int summaryId)
        {
            // Want to use an existing CommandPreparer but we don't have a corresponding 
            // QueryCommandPrepared version in this class. Just use plain sql. 
            string sql = string.Format($"SELECT {nameof(MailMessagePart.Id)} FROM {nameof(MailMessagePart)} WHERE {nameof(MailMessagePart.SummaryId)} = {summaryId};");

            return queryExecutor.ExecuteSqlQuery<int>(sql).ToList();
        }

        private IEnumerable<int> GetMailMessagePartIdsExceptAttachments(int summaryId)
        {
            // Want to use an existing CommandPreparer but we don't have a corresponding 
            // QueryCommandPrepared version in this class. Just use plain sql. 
            string sql = string.Format($"SELECT {nameof(MailMessagePart.Id)} FROM {nameof(MailMessagePart)} WHERE {nameof(MailMessagePart.SummaryId)} = {summaryId} AND ({nameof(MailMessagePart.Types)} & {(long)MailMessagePartTypes.Attachment}) = 0;");

            return queryExecutor.ExecuteSqlQuery<int>(sql).ToList();
        }

        private int CopyMailMessagePart(CopyCommandPreparer commandPreparer, int originalId, int newSummaryId)
        {
            return (int)(long)commandPreparer.GetCopyMailMessagePartPreparedCommand(originalId, newSummaryId).ExecuteScalar();
        }

        /// <summary>
        /// Creates a new instance of the <see cref="CopyCommandPreparer" />.
        /// </summary>
        protected abstract CopyCommandPreparer CreateCopyCommandPreparer();
    }
}

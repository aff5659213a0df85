/*
 * Database context that exposes repositories for mail summaries, parts, addresses, part headers
 * and part bodies, plus a few hand-written SQL helpers over the same tables. Each repository is
 * created on first access and then reused, and all use this context as their query executor. The
 * summary repository comes from an injected factory rather than a constructor. The helpers build
 * SQL with nameof, so table and column names follow the entity classes and carry no schema prefix.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.Events;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Mail.Storage.Data
{
    public class TempDbContext : BaseDbContext
    {
        private Lazy<MailMessageSummaryRepository> mailMessageSummaryRepositoryLazy;
        private Lazy<MailMessagePartRepository> mailMessagePartRepositoryLazy;
        private Lazy<MailMessageSummaryAddressRepository> mailMessageSummaryAddressRepositoryLazy;
        private Lazy<MailMessagePartHeaderRepository> mailMessagePartHeaderRepositoryLazy;
        private Lazy<MailMessagePartBodyRepository> mailMessagePartBodyRepositoryLazy;

        public TempDbContext(IConnectionReleaseHandle connectionHandle, IEntityMapProvider entityMapProvider 
            , Func<IDbQueryExecutor, MailMessageSummaryRepository> mailMessageSummaryRepositoryFactory) : base(connectionHandle, entityMapProvider)
        {
            // Lazy defers each repository until its property is first read; the lambdas capture
            // this, so the repositories run their queries through this context.
            mailMessageSummaryRepositoryLazy = new Lazy<MailMessageSummaryRepository>(() => mailMessageSummaryRepositoryFactory(this));
            mailMessagePartRepositoryLazy = new Lazy<MailMessagePartRepository>(() => new MailMessagePartRepository(this));
            mailMessageSummaryAddressRepositoryLazy = new Lazy<MailMessageSummaryAddressRepository>(() => new MailMessageSummaryAddressRepository(this));
            mailMessagePartHeaderRepositoryLazy = new Lazy<MailMessagePartHeaderRepository>(() => new MailMessagePartHeaderRepository(this));
            mailMessagePartBodyRepositoryLazy = new Lazy<MailMessagePartBodyRepository>(() => new MailMessagePartBodyRepository(this));
        }

        public MailMessageSummaryRepository TempMailMessageSummaries => mailMessageSummaryRepositoryLazy.Value;        
        public MailMessagePartRepository TempMailMessageParts => mailMessagePartRepositoryLazy.Value;
        public MailMessageSummaryAddressRepository TempMailMessageAddresses => mailMessageSummaryAddressRepositoryLazy.Value;
        public MailMessagePartHeaderRepository TempMailMessagePartHeaders => mailMessagePartHeaderRepositoryLazy.Value;
        public MailMessagePartBodyRepository TempMailMessagePartBodies => mailMessagePartBodyRepositoryLazy.Value;
        
        /// <summary>
        /// Checks whether the content of the specified message part has an instance of the MailMessagePartBody
        /// (which means the part is clearly a text part)
        /// </summary>
        public bool ContentHasBody(int messagePartId)
        {
            // Yields 1 when the part's body row has non-null Content and 0 when it is null; if the
            // part has no body row at all, FirstOrDefault returns false.
            string query = $@"SELECT CASE WHEN {nameof(MailMessagePartBody.Content)} IS NULL THEN 0 ELSE 1 END FROM {nameof(MailMessagePartBody)} WHERE {nameof(MailMessagePartBody.PartId)} = {messagePartId};";
            return ExecuteSqlQuery<bool>(query).FirstOrDefault();
        }
        
        /// <summary>
        /// Counts the message's parts whose media type and subtype match and that have a joined
        /// body row; any count above zero means true. The type and subtype are bound as parameters,
        /// while the message id is written into the SQL text.
        /// </summary>
        private bool HasBodyPartContent(int messageId, string mediaType, string mediaSubType)
        {
            using (SQLiteCommand command = new SQLiteCommand($@"
                SELECT COUNT(a.{nameof(MailMessagePart.Id)}) FROM {nameof(MailMessagePart)} AS a 
                INNER JOIN {nameof(MailMessagePartBody)} AS b ON a.{nameof(MailMessagePart.Id)} = b.{nameof(MailMessagePartBody.PartId)} 
                WHERE a.{nameof(MailMessagePart.SummaryId)} = {messageId} AND a.{nameof(MailMessagePart.ContentMediaType)} = @mediaType AND a.{nameof(MailMessagePart.ContentMediaSubType)} = @mediaSubType;"))
            {
                command.Parameters.AddWithValue("@mediaType", mediaType);
                command.Parameters.AddWithValue("@mediaSubType", mediaSubType);
                // SQLite returns COUNT as a 64-bit integer, hence the cast to long before the
                // comparison.
                return (long) ExecuteScalar(command) > 0;
            }
        }

        /// <summary>
        /// True when the message has at least one text/html part with a body row.
        /// </summary>
        public bool HasHtmlBodyPartContent(int messageId)
        {
            return HasBodyPartContent(messageId, "text", "html");            
        }

        public IEnumerable<MailMessageSummaryLight> DeleteMailMessageSummariesById(IEnumerable<int> ids)
        {
            IEnumerable<MailMessageSummaryLight> deletedMessages = Enumerable.Empty<MailMessageSummaryLight>();

            // Null or empty ids skip the statement entirely, since an IN clause needs an id list;
            // ids [3, 7] produce WHERE Id IN (3, 7).
            if (ids != null && ids.Any())
            {
                string command = $"DELETE FROM {nameof(MailMessageSummary)} WHERE {nameof(MailMessageSummary.Id)} IN ({string.Join(", ", ids)});";
                ExecuteNonQuery(command);
            }
            return deletedMessages;
        }

        public void UpdateClientFlags(IEnumerable<int> messageIds, ClientFlags flagsToSet, ClientFlags flagsToClear)
        {
            // Sets and clears bits in one statement as new = (old | set) & ~clear, so a bit named
            // in both is cleared. For example, old 0b0101 with set 0b0010 and clear 0b0100 gives
            // 0b0011. The flag values are written into the SQL as unsigned numbers.
            var command = $@"
                UPDATE {nameof(MailMessageSummary)} 
                SET {nameof(MailMessageSummary.ClientFlags)} = ({nameof(MailMessageSummary.ClientFlags)} | {(ulong) flagsToSet}) & ~({(ulong) flagsToClear}) 
                WHERE {nameof(MailMessageSummary.Id)} IN ({string.Join(",", messageIds)});";
            ExecuteNonQuery(command);
        }
    }
}

/*
 * Stores the header content of message parts in rows keyed by part id. A row is either written
 * whole through Insert, which first removes any row for the same part, or created with zero-filled
 * space for a blob stream to fill. Delete by entity and Get by id throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailMessagePartHeaderRepository : StreamingBlobRepository<MailMessagePartHeader>
    {
        #region cTor

        public MailMessagePartHeaderRepository ( IDbQueryExecutor queryExecutor )
            : base(queryExecutor) { }

        #endregion

        #region StreamingBlobRepository<MailMessagePartHeader>

        protected override MailMessagePartHeader CreateInstance()
        {
            return new MailMessagePartHeader();
        }

        /// <summary>
        /// PartId, not a row id of its own, is the key column for these rows.
        /// </summary>
        protected override string IdColumnName { get; } = nameof(MailMessagePartHeader.PartId);

        public override void Delete(MailMessagePartHeader entity)
        {
            throw new NotImplementedException();
        }

        public override MailMessagePartHeader Get(int id)
        {
            throw new NotImplementedException();
        }

        public override void Insert(MailMessagePartHeader entity)
        {
            // Delete before insert to avoid unique constraint error when we try to write an account's offline mails to an offline backup.
            this.Delete(new Query<MailMessagePartHeader>().Where(x => x.PartId == entity.PartId));
            base.Insert(entity);
        }

        /// <summary>
        /// A header length n becomes zeroblob(n), e.g. 512 gives zeroblob(512), so the row already
        /// has room for n bytes before the stream writes. A null length stores NULL instead. Unlike
        /// the body repository, nothing here resizes an existing row.
        /// </summary>
        public void InsertZeroBlob(int partId, long? headerLength)
        {
            string mimeChunkValue = headerLength.HasValue ? "zeroblob(" + headerLength.Value.ToString() + ")" : "NULL";
            string mimeChunkInsertSql = "INSERT INTO " + nameof(MailMessagePartHeader)
                + " ('" + nameof(MailMessagePartHeader.PartId) + "', '" + nameof(MailMessagePartHeader.Content) + "')"
                + @"
VALUES (@" + nameof(MailMessagePartHeader.PartId) + ", " + mimeChunkValue + @");
SELECT last_insert_rowid();";

            List<SQLiteParameter> dbParameters = new List<SQLiteParameter>()
            {
                // DON'T write file contents as parameter value.
                // This query should be executed with a SQLiteBlob stream to modify the Content column.
                new SQLiteParameter(nameof(MailMessagePartHeader.PartId), partId)
            };

            using (SQLiteCommand insertCommand = new SQLiteCommand(mimeChunkInsertSql))
            {
                insertCommand.Parameters.AddRange(dbParameters.ToArray());
                InsertInternal(insertCommand);
            }
        }

        #endregion
    }
}

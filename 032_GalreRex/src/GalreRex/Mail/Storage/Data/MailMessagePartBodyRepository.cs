/*
 * Stores the content of message parts in rows keyed by part id rather than by a row id of their
 * own. Insert writes a row whole and first removes any row for the same part. Rows can also be
 * created or resized with zero-filled space, whose bytes a blob stream then writes. Delete by
 * entity and Get by id throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailMessagePartBodyRepository : StreamingBlobRepository<MailMessagePartBody>
    {
        #region cTor

        public MailMessagePartBodyRepository ( IDbQueryExecutor queryExecutor )
            : base(queryExecutor) { }

        #endregion

        #region StreamingBlobRepository<MailMessagePartBody>

        protected override MailMessagePartBody CreateInstance()
        {
            return new MailMessagePartBody();
        }

        /// <summary>
        /// PartId, not a separate row id, is the key column for these rows. Because Insert first
        /// deletes by this key, each part keeps at most one body row through Insert.
        /// </summary>
        protected override string IdColumnName { get; } = nameof(MailMessagePartBody.PartId);

        public override void Delete(MailMessagePartBody entity)
        {
            throw new NotImplementedException();
        }

        public override MailMessagePartBody Get(int id)
        {
            throw new NotImplementedException();
        }

        public override void Insert(MailMessagePartBody entity)
        {
            // Delete before insert to avoid unique constraint error when we try to write an account's offline mails to an offline backup.
            this.Delete(new Query<MailMessagePartBody>().Where(x => x.PartId == entity.PartId));
            base.Insert(entity);
        }

        /// <summary>
        /// A length n becomes zeroblob(n), which reserves n zero bytes; e.g. 2048 gives
        /// zeroblob(2048). A null length stores NULL and so reserves no space. The length is
        /// formatted into the SQL text, the part id goes in as a parameter, and last_insert_rowid()
        /// returns the new row's id.
        /// </summary>
        public void InsertZeroBlob(int partId, long? bodyLength)
        {
            string bodyChunkValue = bodyLength.HasValue ? "zeroblob(" + bodyLength.Value.ToString() + ")" : "NULL";
            string mimeChunkInsertSql = "INSERT INTO " + nameof(MailMessagePartBody)
                + " ('" + nameof(MailMessagePartBody.PartId) + "', '" + nameof(MailMessagePartBody.Content) + "')"
                + @"
VALUES (@" + nameof(MailMessagePartBody.PartId) + ", " + bodyChunkValue + @");
SELECT last_insert_rowid();";

            List<SQLiteParameter> dbParameters = new List<SQLiteParameter>()
            {
                // DON'T write file contents as parameter value.
                // This query should be executed with a SQLiteBlob stream to modify the Content column.
                new SQLiteParameter(nameof(MailMessagePartBody.PartId), partId)
            };

            using (SQLiteCommand insertCommand = new SQLiteCommand(mimeChunkInsertSql))
            {
                insertCommand.Parameters.AddRange(dbParameters.ToArray());
                InsertInternal(insertCommand);
            }
        }

        /// <summary>
        /// Replaces the Content of the existing row for the part with n zero bytes or NULL, in the
        /// same way as InsertZeroBlob, so a later blob stream can write up to the new length. Being
        /// an UPDATE, it adds no row when none exists for the part.
        /// </summary>
        public void UpdateZeroBlob(int partId, long? bodyLength)
        {
            string bodyChunkValue = bodyLength.HasValue ? "zeroblob(" + bodyLength.Value.ToString() + ")" : "NULL";
            string mimeChunkUpdateSql = "UPDATE " + nameof(MailMessagePartBody) + " SET " + nameof(MailMessagePartBody.Content) + " = " + bodyChunkValue
                + @"
WHERE " + nameof(MailMessagePartBody.PartId) + " = @" + nameof(MailMessagePartBody.PartId) + ";";

            List<SQLiteParameter> dbParameters = new List<SQLiteParameter>()
            {
                // DON'T write file contents as parameter value.
                // This query should be executed with a SQLiteBlob stream to modify the Content column.
                new SQLiteParameter(nameof(MailMessagePartBody.PartId), partId)
            };

            using (SQLiteCommand insertCommand = new SQLiteCommand(mimeChunkUpdateSql))
            {
                insertCommand.Parameters.AddRange(dbParameters.ToArray());
                ExecuteSqlQuery(insertCommand);
            }
        }

        #endregion
    }
}

/*
 * Stores and reads key/value metadata rows attached to mail message summaries in a SQLite table,
 * on top of the shared metadata repository base. Lookups and deletes go through Id-filtered
 * queries handed to the base class. Writes go straight to the query executor as one parameterised
 * REPLACE statement, so a given entity and key pair is updated in place rather than duplicated.
 */
namespace OfficeSuite.Mail.Storage.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    using Framework.Caching;

    using OfficeSuite.Organizer.Common.Data;
    using OfficeSuite.Organizer.Data.Entity;
    using OfficeSuite.Organizer.Storage.Data;
    using OfficeSuite.Storage.Data;

    using Storage.Entities;

    public class MailMessageSummaryMetadataRepository : DbEntityMetadataRepository<MailMessageSummaryMetadata>
    {
        #region Constructors

        public MailMessageSummaryMetadataRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gives the base repository empty metadata objects to fill when it materialises rows.
        /// </summary>
        protected override MailMessageSummaryMetadata CreateInstance()
        {
            return new MailMessageSummaryMetadata();
        }
        #endregion

        #region Public Methods

        public override void Delete(MailMessageSummaryMetadata entity)
        {
            // Matches on the entity's Id alone, so only Id has to be set on the passed instance.
            Query<MailMessageSummaryMetadata> query = new Query<MailMessageSummaryMetadata>().Where(m => m.Id == entity.Id);
            base.Delete(query);
        }

        public override MailMessageSummaryMetadata Get(int id)
        {
            Query<MailMessageSummaryMetadata> query = new Query<MailMessageSummaryMetadata>().Where(m => m.Id == id);
            // Returns the first row matching the Id query, or the default when none does.
            return this.FirstOrDefault(query);
        }

        public override void InsertOrUpdate(int entityId, IConvertible key, string value)
        {
            // Looks up the existing row for this entity and key pair; when there is none, the
            // subquery yields NULL, so the statement inserts a new row instead of reusing an Id.
            string getId = "(SELECT Id FROM MailMessageSummaryMetadata WHERE EntityId = @EntityId AND Key = @Key)";
            // REPLACE keeps the found Id, so writing the same entity and key twice rewrites Value
            // on one row; for example, entity 5 with key "A" set to "x" and then to "y" leaves a
            // single row holding "y".
            string query = "REPLACE INTO MailMessageSummaryMetadata (Id, EntityId, Key, Value)\r\n                VALUES (" + getId + ", @EntityId, @Key, @Value);";
            List<SQLiteParameter> parameters = new List<SQLiteParameter>
                                                    {
                                                        new SQLiteParameter("EntityId", entityId),
                                                        new SQLiteParameter("Key", key),
                                                        new SQLiteParameter("Value", value)
                                                    };
            using (SQLiteCommand command = new SQLiteCommand(query))
            {
                command.Parameters.AddRange(parameters.ToArray());
                // The base class plays no part here, so this write goes straight to the executor
                // with no base-class processing.
                queryExecutor.ExecuteNonQuery(command, CommandBehavior.Default);
            }
        }
        #endregion
    }
}

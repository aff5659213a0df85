/*
 * Stores email signatures. Signature content is kept in its own column, written and read with
 * hand-built SQL rather than the entity mapping. InsertWithContent wraps the entity insert and the
 * content update in one transaction so the two steps commit together.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

using GalreRex.Organizer.Storage.Entities;
using GalreRex.Storage.Data;

namespace GalreRex.Organizer.Storage.Data
{
    public class SignatureRepository : BaseDbRepository<Signature>
    {
        /// <summary>
        /// nameof ties the SQL column name and the parameter name to the Content property. Renaming
        /// the property also changes the column the SQL targets.
        /// </summary>
        private string contentColumn = nameof(Signature.Content);

        public SignatureRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {

        }

        public override void Delete(Signature entity)
        {
            var query = new Query<Signature>()
                .Where(x => x.Id == entity.Id);

            Delete(query);
        }

        public override Signature Get(int id)
        {
            var query = new Query<Signature>()
                .Where(m => m.Id == id);

            return FirstOrDefault(query);
        }

        protected override Signature CreateInstance()
        {
            return new Signature();
        }

        /// <summary>
        /// Insert must run before UpdateContent because the update is keyed on signature.Id, which
        /// it reads after Insert returns. If either step throws, Commit is skipped and the
        /// transaction is disposed uncommitted.
        /// </summary>
        public void InsertWithContent(Signature signature, string content)
        {
            using (var transaction = queryExecutor.BeginTransaction())
            {
                Insert(signature);
                UpdateContent(signature.Id, content);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Overwrites only the content column of one row. An Id with no row updates zero rows and
        /// raises no error here.
        /// </summary>
        public void UpdateContent(int signatureId, string content)
        {
            // Only the column name is interpolated, and it comes from nameof. The Id and content
            // values both travel as parameters.
            string updateCommand =
                $@"UPDATE Signature 
                SET {contentColumn} = @{contentColumn} 
                WHERE Id = @Id;";

            var parameters = new List<SQLiteParameter>()
            {
                new SQLiteParameter("Id", signatureId),
                new SQLiteParameter(contentColumn, content),
            };

            using (var command = new SQLiteCommand(updateCommand))
            {
                command.Parameters.AddRange(parameters.ToArray());

                queryExecutor.ExecuteNonQuery(command, CommandBehavior.Default);
            }
        }

        /// <summary>
        /// Returns null both when no row has this Id and when the row's content is NULL.
        /// </summary>
        public string GetContent(int signatureId)
        {
            string content = null;

            string selectCommand =
                $@"SELECT {contentColumn} FROM Signature 
                WHERE Id = @Id;";

            var parameters = new List<SQLiteParameter>()
            {
                new SQLiteParameter("Id", signatureId)
            };

            using (var command = new SQLiteCommand(selectCommand))
            {
                command.Parameters.AddRange(parameters.ToArray());

                using (var reader = queryExecutor.ExecuteReader(command, CommandBehavior.Default))
                {
                    // Only the first row is read. Id is expected to pick out at most one row.
                    if (reader.Read())
                    {
                        // GetString fails on a NULL column, so a row whose content was never set
                        // is checked first and yields null.
                        content = reader.IsDBNull(0) ? null : reader.GetString(0);
                    }
                }
            }

            return content;
        }
    }
}

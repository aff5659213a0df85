/*
 * Finds the contacts that own a given email address and reads only their id, display name, folder
 * and sync flag.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.SqlQuery;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public class EmailContactRepository : IEmailContactRepository
    {
        private readonly IDbQueryExecutor queryExecutor;

        public EmailContactRepository(IDbQueryExecutor queryExecutor)
        {
            this.queryExecutor = queryExecutor;
        }

        public IEnumerable<EmailContact> GetByEmail(string email)
        {
            var sql = new SqlQuery();
            // DISTINCT collapses a contact that stores the same address more than once into a
            // single row.
            sql.Append("SELECT DISTINCT c.Id,c.DisplayName,c.FolderId,c.SyncFlag ");
            sql.Append("FROM Contact c INNER JOIN ContactEmail ce ON c.Id = ce.ContactId ");
            sql.Append("WHERE ce.Email ");
            // The escaped address is quoted inline. COLLATE NOCASE makes the equality ignore ASCII
            // case, and a null email is compared against an empty string.
            sql.Append($"= '{email?.AsEscapedSqlString() ?? string.Empty}' COLLATE NOCASE");

            return queryExecutor.ExecuteSqlQuery<EmailContact>(sql.ToString());
        }
    }
}

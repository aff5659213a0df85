/*
 * Free-text lookup over contact email addresses. It joins each ContactEmail row to its Contact and
 * returns one ContactEmailLight per address row that matches.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Storage.Data;
using OfficeSuite.Storage.SqlQuery;
using System.Collections.Generic;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public class ContactsEmailLightRepository : IContactsEmailLightRepository
    {
        private readonly IDbQueryExecutor queryExecutor;

        public ContactsEmailLightRepository(IDbQueryExecutor queryExecutor)
        {
            this.queryExecutor = queryExecutor;
        }

        public IEnumerable<ContactEmailLight> Search(string text)
        {
            // A null search text becomes an empty phrase, which still goes into both match
            // clauses. The phrase is lowercased before escaping.
            var searchPhrase = text?.ToLower() ?? string.Empty;

            var sql = new SqlQuery();
            // A row is kept when either the contact's display name or the address itself matches.
            // So a contact whose name matches brings back all of its addresses, one row each.
            sql.Append("SELECT ce.Id,ce.ContactId,c.DisplayName,ce.Email,c.FirstName,c.LastName FROM Contact c INNER JOIN ContactEmail ce ON c.Id = ce.ContactId ");
            sql.Append("WHERE c.DisplayName ");
            sql.Append(new SqlLikeClause(searchPhrase.AsEscapedSqlString()));
            sql.Append(" OR ");
            sql.Append("ce.Email ");
            sql.Append(new SqlLikeClause(searchPhrase.AsEscapedSqlString()));

            return queryExecutor.ExecuteSqlQuery<ContactEmailLight>(sql.ToString());
        }
    }
}

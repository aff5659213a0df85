/*
 * Runs raw SQL text or commands, maps query rows to objects, and begins transactions.
 */
using System.Collections.Generic;
using System.Data;

namespace OfficeSuite.Organizer.Storage
{
    public interface ILinqToDbContext
    {
        int Execute(string commandText);

        int Execute(IDbCommand command);

        IList<T> ExecuteSqlQuery<T>(string commandText) where T : new();

        IDbTransaction BeginTransaction();
    }
}

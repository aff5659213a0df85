/*
 * Contract for running commands on one SQLite connection. It exposes the connection, the current
 * transaction and the entity mappings, creates commands, and runs them as scalar, non-query or
 * reader calls, or runs raw SQL text. ExecuteSqlQuery<T> requires T to have a parameterless
 * constructor.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Data
{
    public interface IDbQueryExecutor
    {
        SQLiteConnection Connection { get; }

        SQLiteTransaction CurrentTransaction { get; }

        DbContextTransaction BeginTransaction();

        IEntityMapProvider EntityMapProvider { get; }

        IDbCommand CreateCommand();

        object ExecuteScalar(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default);

        int ExecuteNonQuery(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default);

        IDataReader ExecuteReader(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default);

        IList<T> ExecuteSqlQuery<T>(string commandText) where T:new();

        void ExecuteNonQuery(string commandText);
    }
}

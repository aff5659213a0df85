/*
 * Base LINQ to DB context over a SQLite connection borrowed from a pool. It adds helpers for
 * transactions and for running raw SQL on that same connection. Because of this, raw commands and
 * LINQ queries share one connection and any transaction begun on it.
 */
namespace GalreRex.Organizer.Storage
{
    using LinqToDB.Data;
    using LinqToDB.DataProvider.SQLite;
    using GalreRex.Organizer.Storage.Interfaces;
    using GalreRex.Organizer.Storage.Pooling;
    using GalreRex.Storage.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;

    public abstract class LinqToDbBaseDbContext : PooledDataConnection, ILinqToDbContext
    {
        /// <summary>
        /// The factory is called once per context, and the handle's connection becomes this
        /// context's connection. The "SQLite.Classic" provider name selects the System.Data.SQLite
        /// flavour of the LINQ to DB provider.
        /// </summary>
        public LinqToDbBaseDbContext(Func<IConnectionReleaseHandle> connectionReleaseHandleFactory
            , LinqToDB.Mapping.MappingSchema mappingSchema)
            : base(new SQLiteDataProvider("SQLite.Classic"), connectionReleaseHandleFactory(), mappingSchema)
        {
        }

        public IDbTransaction BeginTransaction()
        {
            return Connection.BeginTransaction();
        }

        public int Execute(string commandText)
        {
            using var command = new SQLiteCommand(commandText, Connection as SQLiteConnection);
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// The caller's command is rebound to this context's connection, replacing any connection
        /// it already had.
        /// </summary>
        public int Execute(IDbCommand command)
        {
            command.Connection = Connection;
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first column of every row, converted to T.
        /// </summary>
        public IList<T> ExecuteSqlQuery<T>(string commandText)
            where T : new()
        {
            IList<T> result = new List<T>();

            using (var command = new SQLiteCommand(commandText, Connection as SQLiteConnection))
            {
                using var sqLiteDataReader = command.ExecuteReader();

                // Value types and string go through Convert.ChangeType. For example, "SELECT
                // COUNT(*)" yields a long, which becomes an int when T is int.
                if (typeof(T).IsValueType || typeof(T) == typeof(string))
                {
                    while (sqLiteDataReader.Read())
                    {
                        var value = sqLiteDataReader[0];
                        result.Add((T)Convert.ChangeType(value, typeof(T)));
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            return result;
        }

    }
}

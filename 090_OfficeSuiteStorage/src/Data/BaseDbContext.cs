using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using OfficeSuite.Storage.Interfaces;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// Executes raw SQL against the connection owned by the handle and keeps at most one active
    /// transaction; every command it runs is enlisted in that transaction when one exists.
    /// </summary>
    public class BaseDbContext : IDbQueryExecutor, IDisposable
    {
        private bool disposed;
        private DbContextTransaction contextTransaction;
        private readonly IConnectionReleaseHandle connectionHandle;
        protected readonly IEntityMapProvider entityMapProvider;

        /// <summary>
        /// Underlying database connection used by the current <see cref="BaseDbContext"/> and its related
        /// <see cref="BaseDbRepository{TEntity}"/> instances.
        /// </summary>
        protected IDbConnection connection;

        public BaseDbContext(
            IConnectionReleaseHandle connectionHandle,
            IEntityMapProvider entityMapProvider)
        {
            // The connection is taken from the handle once here, while Connection reads the handle
            // each time, so both reach the same object only while the handle keeps returning it.
            this.connection = connectionHandle.Connection;
            this.connectionHandle = connectionHandle;
            this.entityMapProvider = entityMapProvider;
        }

        /// <inheritdoc />
        public SQLiteConnection Connection => connectionHandle.Connection as SQLiteConnection;

        /// <inheritdoc />
        public SQLiteTransaction CurrentTransaction
            => contextTransaction?.UnderlyingTransaction as SQLiteTransaction;

        /// <inheritdoc />
        public IEntityMapProvider EntityMapProvider => entityMapProvider;

        /// <inheritdoc />
        public IDbCommand CreateCommand() => Connection.CreateCommand();

        /// <summary>
        /// Assigns the current connection and transaction to the specified <paramref name="command"/>.
        /// </summary>
        private void AttachConnectionAndTransaction(SQLiteCommand command)
        {
            // Commands built elsewhere carry no connection, so this must run before every execute
            // or SQLite throws for a command without a connection.
            command.Connection = Connection;

            // With no open transaction the command runs in autocommit mode, one implicit
            // transaction per statement.
            if (contextTransaction != null)
            {
                command.Transaction = contextTransaction.UnderlyingTransaction as SQLiteTransaction;
            }
        }

        /// <summary>
        /// Executes the specified SQLiteCommand and returns the result as a scalar value.
        /// </summary>
        public Object ExecuteScalar(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default)
        {
            AttachConnectionAndTransaction(command);
            return command.ExecuteScalar(commandBehavior);
        }

        /// <summary>
        ///    <para>Executes the command as a non-query.</para>
        ///    <para>This method does not return any data and only the number of records affected by the query.</para>
        /// </summary>
        public Int32 ExecuteNonQuery(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default)
        {
            AttachConnectionAndTransaction(command);
            return command.ExecuteNonQuery(commandBehavior);
        }

        /// <summary>
        /// Executes a query against a database and exposes the results as a <see cref="IDataReader"/>.
        /// </summary>
        public IDataReader ExecuteReader(SQLiteCommand command, CommandBehavior commandBehavior = CommandBehavior.Default)
        {
            AttachConnectionAndTransaction(command);
            return command.ExecuteReader(commandBehavior);
        }

        /// <inheritdoc />
        public DbContextTransaction BeginTransaction()
        {
            // A context-controlled transaction blocks a new one; a caller-started transaction is
            // silently replaced, and the older object's dispose callback will still clear the
            // field.
            if (contextTransaction != null && contextTransaction.IsContextControlled)
            {
                throw new InvalidOperationException();
            }
            // The dispose callback clears the field so later commands stop enlisting in a finished
            // transaction and BeginTransaction is allowed again.
            contextTransaction = new DbContextTransaction(
                        connection.BeginTransaction(),
                        isContextControlled: false,
                        onDisposeAction: () =>
                        {
                            // Callback called when the underlying transactions is being disposed
                            contextTransaction = null;
                        });
            return contextTransaction;
        }

        /// <summary>
        /// Deletes unmanaged resources for the current instance.
        /// When <paramref name="disposing"/> is <c>true</c> releases managed resources as well.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops; with disposing false nothing is released and
            // disposed stays false.
            if (!disposed)
            {
                if (disposing)
                {
                    // Managed resources should be disposed here
                    if (contextTransaction != null && contextTransaction.IsContextControlled)
                    {
                        // Only a context-controlled transaction is rolled back here; a
                        // caller-started one is left to its owner and just forgotten.
                        contextTransaction.Rollback();
                        contextTransaction.Dispose();
                    }
                    contextTransaction = null;
                    // The connection is released through the handle, so disposing the context is
                    // what returns or closes it.
                    connectionHandle.Dispose();
                    disposed = true;
                }
            }
        }

        /// <inheritdoc />
        public void Dispose() => Dispose(true);

        /// <inheritdoc />
        public IList<T> ExecuteSqlQuery<T>(string commandText) where T : new()
        {
            IList<T> result = new List<T>();

            using (SQLiteCommand command = new SQLiteCommand(commandText))
            {
                AttachConnectionAndTransaction(command);
                // The reader is disposed with this block, so the statement does not stay open on
                // the connection.
                using var reader = command.ExecuteReader();
                // Scalar and string results read only the first column of each row; extra columns
                // are ignored and a DBNull fails the conversion.
                if (typeof(T).IsValueType || typeof(T) == typeof(string))
                {
                    // Value types do not have properties.
                    while (reader.Read())
                    {
                        object value = reader[0];
                        result.Add((T)Convert.ChangeType(value, typeof(T)));
                    }
                }
                else
                {
                    EntityMapping<T> mapping = entityMapProvider.GetMapping<T>();
                    while (reader.Read())
                    {
                        var entity = new T();
                        mapping.Map(reader, entity);
                        // Rows loaded from the database count as saved and unchanged, so a later
                        // Update writes nothing until a property is set again.
                        TryResetDirtyProperties(entity);
                        result.Add(entity);
                    }
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IList<string> ExecuteSqlQuery(string commandText)
        {
            IList<string> result = new List<string>();
            using (SQLiteCommand command = new SQLiteCommand(commandText))
            {
                AttachConnectionAndTransaction(command);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                {
                    object value = reader[0];
                    // Only the first column is read; a null value in the database makes the
                    // conversion throw.
                    result.Add((string)Convert.ChangeType(value, typeof(String)));
                }
            }

            return result;
        }

        private void TryResetDirtyProperties<TEntity>(TEntity entity)
        {
            if (entity is BaseDbEntity baseEntity)
            {
                baseEntity.IsNew = false;
                baseEntity.ResetDirtyProperties();
            }
        }

        /// <inheritdoc />
        public void ExecuteNonQuery(string commandText)
        {
            using (var command = new SQLiteCommand(commandText))
            {
                AttachConnectionAndTransaction(command);
                command.ExecuteNonQuery();
            }
        }

        /// <inheritdoc />
        public IEnumerable<string> GetDatabases()
        {
            var result = new List<string>();

            using (var command = new SQLiteCommand("PRAGMA database_list;"))
            {
                AttachConnectionAndTransaction(command);

                // The reader is disposed here, as in ExecuteSqlQuery, before the command is
                // disposed.
                using (var reader = ExecuteReader(command))
                {
                    while (reader.Read())
                    {
                        string name = (string)reader["name"];
                        result.Add(name);
                    }
                }
            }

            return result;
        }
    }
}

/*
 * Ties one database transaction and an ExecutionContextType together so that DataCommands run
 * through it. Each execute method first checks for disposal, then sets the command's Transaction
 * to this context's transaction, and only then runs the command, so every statement issued through
 * one context joins the same transaction. Readers are handed back wrapped together with the
 * command that produced them.
 */
namespace OfficeSuite.Organizer.Data
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;

    internal sealed class ExecutionContext : IExecutionContext
    {
        private bool isDisposed;

        private readonly ExecutionContextType executionContextType;

        /// <summary>
        /// The transaction is stored as given; it is cast to SQLiteTransaction only when a command
        /// runs, so a transaction of any other DbTransaction type fails there with
        /// InvalidCastException.
        /// </summary>
        public ExecutionContext(DbTransaction transaction, ExecutionContextType executionContextType)
        {
            this.Transaction = transaction;
            this.executionContextType = executionContextType;
        }

        private DbTransaction Transaction { get; }

        /// <summary>
        /// Even reading the type throws once the context is disposed, so callers cannot choose a
        /// connection for a context that has already ended.
        /// </summary>
        public ExecutionContextType Type
        {
            get
            {
                ThrowIfDisposed();
                return this.executionContextType;
            }
        }

        public void ExecuteNonQuery(DataCommand command)
        {
            ThrowIfDisposed();

            // The transaction must be set before the command runs; otherwise the statement would
            // run outside the transaction this context represents.
            command.Transaction = (SQLiteTransaction)Transaction;
            command.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader(DataCommand command) => this.ExecuteReader(
            command,
            CommandBehavior.Default, null);

        public IDataReader ExecuteReader(
            DataCommand command,
            CommandBehavior commandBehavior,
            IReadOnlyList<int>? indexMappings)
        {
            ThrowIfDisposed();

            command.Transaction = (SQLiteTransaction)Transaction;
            IDataReader reader;

            SQLiteDataReader originalReader = command.ExecuteReader(commandBehavior);
            // When column index mappings are supplied, the raw reader is wrapped in an
            // IndexMapDataReader; otherwise it is wrapped in SQLiteDataReaderWrapper, whose
            // Dispose resets the command.
            if (indexMappings != null)
            {
                reader = new IndexMapDataReader<SQLiteDataReader>(originalReader,
                    indexMappings,
                    command);
            }
            else
            {
                reader = new SQLiteDataReaderWrapper(originalReader, command);
            }

            return reader;
        }
        
        public object ExecuteScalar(DataCommand command)
        {
            ThrowIfDisposed();

            command.Transaction = (SQLiteTransaction)Transaction;
            return command.ExecuteScalar();
        }

        private bool CheckCommand(DataCommand command)
        {
            bool isAllowed = true;

            // Read-Only Context
            if (this.executionContextType == ExecutionContextType.Read)
            {
                if (!command.IsReadOnlyConnection)
                {
                    isAllowed = false;
                }
            }

            return isAllowed;
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Only raises the disposed flag and leaves the transaction untouched; from then on every
        /// member, including Type, throws ObjectDisposedException. Calling it twice has no further
        /// effect.
        /// </summary>
        public void Dispose()
        {
            this.isDisposed = true;
        }
    }
}

using System.Data.SQLite;
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Threading;

namespace QuareFen.LocalStorage.SQLite
{
    sealed class SQLiteDataConnection : IDisposable
    {
        /// <summary>
        /// Every connection has pooling off and foreign key enforcement on; {0} is the file name
        /// and {1} the read-only flag.
        /// </summary>
        static readonly string connectionStringTemplate =
            "Data Source={0};Read Only={1};Pooling=False;Foreign Keys=True";

        readonly object syncRoot = new object();
        volatile SQLiteConnection sqliteConnection;
        int transactionLevel = 0;
        SQLiteTransaction currentTransaction;
        bool isTransactionCompleted = false;

        public SQLiteDataConnection(DataSource dataSource, AccessType accessType)
        {
            DataSource = dataSource;
            AccessType = accessType;
        }

        public bool IsOpened => sqliteConnection?.State == ConnectionState.Open;

        private SQLiteConnection CreateConnection()
        {
            // A null or empty file name falls back to an in-memory database, which lasts only as
            // long as this connection.
            string fileName = !string.IsNullOrEmpty(DataSource.FileName) ? DataSource.FileName : ":memory:";
            bool isReadOnly = AccessType == AccessType.ReadOnly;
            return new SQLiteConnection(BuildConnectionStringFast(fileName, isReadOnly));
        }

        static string BuildConnectionStringSlow(string fileName, bool isReadOnly)
        {
            return new SQLiteConnectionStringBuilder
            {
                DataSource = fileName,
                ReadOnly = isReadOnly,
                Pooling = false,
                ForeignKeys = true
            }.ToString();
        }

        /// <summary>
        /// Formats with the invariant culture so the True/False text never depends on the current
        /// locale.
        /// </summary>
        static string BuildConnectionStringFast(string fileName, bool isReadOnly)
            => string.Format(CultureInfo.InvariantCulture, connectionStringTemplate, fileName, isReadOnly ? "True" : "False");

        /// <summary>
        /// Double-checked open: the volatile field lets the fast path skip the lock once the
        /// connection is open, and the second check inside the lock stops two threads from each
        /// creating a connection.
        /// </summary>
        internal void Open()
        {
            if (sqliteConnection != null)
                return;

            lock (syncRoot)
            {
                if (sqliteConnection == null)
                {
                    var connection = CreateConnection();
                    try
                    {
                        connection.Open();
                        InitializeConnection(connection);
                    }
                    catch
                    {
                        connection?.Dispose();
                        throw;
                    }
                    sqliteConnection = connection;
                }
            }
        }

        /// <summary>
        /// busy_timeout=30000 makes SQLite wait up to 30 seconds for a lock held by another
        /// connection before it fails.
        /// </summary>
        private void InitializeConnection(SQLiteConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                // WAL cannot be set in read-only mode
                command.CommandText = AccessType == AccessType.ReadOnly
                    ? "PRAGMA busy_timeout=30000;" +
                      "PRAGMA synchronous=NORMAL;"
                    : "PRAGMA journal_mode=WAL;" +
                      "PRAGMA busy_timeout=30000;" +
                      "PRAGMA synchronous=NORMAL;";
                command.ExecuteNonQuery();
            }
        }

        public LockHandle AcquireLock() => new LockHandle(syncRoot);

        public void Dispose()
        {
            lock (syncRoot)
            {
                var connection = sqliteConnection;
                if (connection == null)
                {
                    return;
                }

                connection.Dispose();
            }
        }

        public AccessType AccessType { get; }

        /// <summary>
        /// Throws InvalidOperationException until Open has succeeded, so no command or transaction
        /// can be created on an unopened connection.
        /// </summary>
        SQLiteConnection SqliteConnection
        {
            get
            {
                VerifyConnectionIsOpened(sqliteConnection);
                return sqliteConnection;
            }
        }

        /// <summary>
        /// Only depth 0 starts a real transaction. For example, calling Begin twice gives depth 2,
        /// and the second wrapper is marked nested and shares currentTransaction.
        /// </summary>
        internal Transaction BeginTransaction()
        {
            var isNested = transactionLevel > 0;
            if (!isNested)
            {
                currentTransaction = SqliteConnection.BeginTransaction();
                isTransactionCompleted = false;
            }
            transactionLevel++;
            return new SQLiteDataTransaction(currentTransaction, this, isNested, this.AccessType);
        }

        /// <summary>
        /// A nested commit only lowers the depth. The outermost commit performs the real Commit and
        /// resets the depth to 0, unless a rollback already completed the transaction, in which
        /// case it resets the depth and throws.
        /// </summary>
        internal void CommitTransaction(bool isNested)
        {
            if (isNested)
            {
                // Just decrement nested depth
                if (transactionLevel > 0)
                    transactionLevel--;
                return;
            }

            if (isTransactionCompleted)
            {
                transactionLevel = 0;
                throw new InvalidOperationException("The transaction was already rolled back and cannot be committed");
            }

            currentTransaction.Commit();
            isTransactionCompleted = true;
            transactionLevel = 0;
        }

        /// <summary>
        /// Any rollback, nested or not, ends the whole shared transaction: it rolls back once,
        /// marks it completed and resets the depth, so a later outer Commit throws. When isReadOnly
        /// is true the Rollback call is skipped, but completion is still marked.
        /// </summary>
        internal void RollbackTransaction(bool isReadOnly)
        {
            if (!isReadOnly && !isTransactionCompleted && currentTransaction != null)
            {
                currentTransaction.Rollback();
            }
            isTransactionCompleted = true;
            transactionLevel = 0;
        }

        /// <summary>
        /// Only the outermost wrapper releases the SQLiteTransaction and clears the state, so the
        /// next BeginTransaction starts fresh.
        /// </summary>
        internal void DisposeTransaction(bool isNested)
        {
            if (isNested)
            {
                // Nested transactions do nothing on dispose
                return;
            }

            currentTransaction?.Dispose();
            currentTransaction = null;
            isTransactionCompleted = false;
            transactionLevel = 0;
        }

        public DataSource DataSource { get; }

        private SQLiteCommand CreateSQLiteCommand() => new SQLiteCommand()
        {
            Connection = this.SqliteConnection
        };

        /// <summary>
        /// The factory is passed as a delegate so the SQLiteCommand is created inside
        /// SQLiteDataCommand, which disposes it if setup fails.
        /// </summary>
        internal SQLiteDataCommand CreateCommand(string sql, int numParameters, bool prepared)
        {
            return new SQLiteDataCommand(sql, numParameters, prepared, this, CreateSQLiteCommand);
        }

        /// <summary>
        /// True only when the calling thread currently holds syncRoot's monitor.
        /// </summary>
        internal bool IsExclusiveLockHeld()
        {
            return Monitor.IsEntered(syncRoot);
        }

        void VerifyConnectionIsOpened(SQLiteConnection connection)
        {
            if (connection == null || connection.State != ConnectionState.Open)
                throw new InvalidOperationException("Connection is not opened");
        }
    }
}

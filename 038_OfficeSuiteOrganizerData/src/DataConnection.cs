using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.ExceptionServices;
using System.Threading;
using OfficeSuite.Organizer.Data.Functions;
using OfficeSuite.Organizer.Data.SQLiteDependent;

namespace OfficeSuite.Organizer.Data
{
    /// <summary>
    /// Holds object state related to the current database connection: connection options,
    /// update and commit events etc. Also creates the transactions used by the execution contexts.
    /// </summary>
    internal sealed class DataConnection : IDisposable
    {
        #region Private fields

        /// <summary>
        /// The one-and-only SQLiteDataConnection with read-write capabilities
        /// </summary>
        private SQLiteDataConnection writeConnection;

        /// <summary>
        /// An SQLiteDataConnection that should be used in all cases when we don't know on which
        /// thread the code will execute. This is the legacy behavior that OfficeSuite had before
        /// version 10.5.
        ///
        /// The assumption is that a thread can always acquire a lock it already holds, which is why
        /// it's safe to use BOTH THIS read-only connection and the writeConnection from the same thread.
        ///
        /// This holds ONLY in the specific case when the two separate DataConnections are backed
        /// by the same SQLiteConnection object (they're both read-only connections, and are not
        /// attached to other connections). Otherwise, the two connections acquire locks on two different
        /// SQLiteConnection (DatabaseSource) object locks, so a deadlock CAN OCCUR.
        ///
        /// Example of present usage: Documents and bookmarks currently use it always. It's also used
        /// for the write connection sync lock. The OM writes and reads from it on OfficeBrowserPage,
        /// and the main thread can read from it as well. While this is currently safe, it definitely
        /// shouldn't be used on the main thread anymore since there might be cases of deadlocking if
        /// we attempt accessing the same attached database on more than one SQLite connection.
        ///
        /// Once all places using this connection are rewritten or verified as operating on the
        /// background thread (e.g. RTMP service etc), this connection should be renamed e.g.
        /// BackgroundThreadReadOnlyConnection or removed in favor of the one below.
        /// </summary>
        private SQLiteDataConnection generalPurposeReadOnlyConnection;

        /// <summary>
        /// An SQLiteDataConnection that should be used for all read operations ON THE MAIN/UI THREAD.
        /// On other threads, the generalPurposeReadOnlyConnection above is used. Relevant code that
        /// does read operations on the background thread currently is: SafSelUtils, Adagios and Pass Wizard.
        ///
        /// The assumption is that a thread can always acquire a lock it already holds, which is why
        /// it's safe to use BOTH THIS read-only connection and the writeConnection from the same thread.
        /// It's NOT safe to use generalPurposeReadOnlyConnection and mainThreadReadOnlyConnection from
        /// the same thread, for the same attached databases (see the comment on generalPurposeReadOnlyConnection).
        /// </summary>
        private SQLiteDataConnection mainThreadReadOnlyConnection;

        /// <summary>
        /// When all consumers use <see cref="WriteLock"/> / <see cref="CurrentReadLock"/>, these should just return
        /// writeConnection.SyncRoot or generalPurposeReadOnlyConnection.SyncRoot depending on some conditions like the
        /// current thread. For now the dedicated main thread connection is not created.
        /// </summary>
        private bool useDedicatedMainThreadReadOnlyConnection = false;

        /// <summary>
        /// The ID of the main thread in the current application. This is used in a few places
        /// to switch to data connection/reader methods that will not deadlock in the case that
        /// the main thread attempts to do operations that interfere with the background thread,
        /// e.g. finishing a transfer.
        /// </summary>
        private readonly int mainThreadId;

        /// <summary>
        /// The data source through which this connection has been initialized.
        /// </summary>
        private readonly IDataSource dataSource;

        /// <summary>
        /// Set to true when Dispose() is called on the object.
        /// </summary>
        private volatile bool isDisposed;

        #endregion

        #region Public properties

        // - No need for synchronization since they are readonly and mainThreadId
        // is the Id of the thread initializing this connection i.e. main thread.
        public object WriteLock => writeConnection.SyncRoot;
        /// <summary>
        /// Evaluated on every access, so the lock returned depends on the calling thread; only the
        /// main thread can get the dedicated connection's lock, and only while that connection is
        /// enabled.
        /// </summary>
        public object CurrentReadLock => ShouldUseMainThreadReadOnlyConnection ? mainThreadReadOnlyConnection.SyncRoot : generalPurposeReadOnlyConnection.SyncRoot;
        #endregion

        #region Constructor

        public DataConnection(IDataSource dataSource, DataConnectionOptions options, IEnumerable<IDbFunction> functions)
        {
            // Captured before any connection exists, so the thread checks below compare against
            // the thread ID known at construction time.
            mainThreadId = DataContext.MainThreadId;

            // Turn off SQLite library features that are not needed, before the library initializes.
            System.Environment.SetEnvironmentVariable("No_SQLiteFunctions", "true");
            // These variables must be set before the first SQLite connection is created, because
            // the library reads them when it initializes; setting them later has no effect.
            System.Environment.SetEnvironmentVariable("No_SQLiteXmlConfigFile", "true");
            System.Environment.SetEnvironmentVariable("No_PreLoadSQLite", "true");

            // The final argument selects read-only mode; false makes this the single connection
            // that can write.
            this.writeConnection = new SQLiteDataConnection(dataSource, options, functions, false);
            // Only the write connection forwards commit and update notifications, because changes
            // can only happen through it.
            this.writeConnection.Commit += this.WriteConnection_Commit;
            this.writeConnection.Update += this.WriteConnection_Update;

            this.generalPurposeReadOnlyConnection = new SQLiteDataConnection(dataSource, options, functions, true);

            // The flag is false and never changes, so this connection stays null; every use of it
            // must be guarded by the same flag.
            if (useDedicatedMainThreadReadOnlyConnection)
            {
                this.mainThreadReadOnlyConnection = new SQLiteDataConnection(dataSource, options, functions, true);
            }

            // Assigned last, so if a connection constructor throws, this field is never set.
            this.dataSource = dataSource;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Attaches to the write connection first, then to the read-only ones. If a later attach
        /// fails, only the connections already attached are detached, in reverse order, and then
        /// the original exception is rethrown.
        /// </summary>
        public void Attach(IDataSource attachSource, bool writeConnectionOnly = false)
        {
            // The capacity of 3 matches the most connections that can be attached: write, general
            // purpose and main thread.
            List<SQLiteDataConnection> connections = new List<SQLiteDataConnection>(3);

            try
            {
                writeConnection.Attach(attachSource);
                // A connection is added to the rollback list only after its attach succeeds, so
                // rollback never detaches a database that was never attached.
                connections.Add(writeConnection);
                if (!writeConnectionOnly)
                {
                    generalPurposeReadOnlyConnection.Attach(attachSource);
                    connections.Add(generalPurposeReadOnlyConnection);
                    if (useDedicatedMainThreadReadOnlyConnection)
                    {
                        mainThreadReadOnlyConnection.Attach(attachSource);
                        connections.Add(mainThreadReadOnlyConnection);
                    }
                }
            }
            catch
            {
                for (int i = connections.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        connections[i].Detach(attachSource);
                    }
                    catch
                    {
                        // Swallow any exceptions on rollback attempts, rethrow the original one below.
                    }
                }

                // A bare throw keeps the original exception and its stack trace, whatever the
                // rollback detaches threw.
                throw;
            }
        }

        /// <summary>
        /// Tries to detach from every connection even if one fails, so one failure doesn't leave
        /// the others attached. Afterwards it throws only the first captured failure, checking the
        /// write connection first.
        /// </summary>
        public void Detach(IDataSource dataSource)
        {
            ExceptionDispatchInfo writeConnectionException = TryDetach(writeConnection, dataSource);
            ExceptionDispatchInfo generalPurposeReadOnlyConnectionException = TryDetach(generalPurposeReadOnlyConnection, dataSource);
            ExceptionDispatchInfo readOnlyConnectionException = useDedicatedMainThreadReadOnlyConnection ? TryDetach(mainThreadReadOnlyConnection, dataSource) : null;

            // If several detaches fail, the later exceptions are dropped.
            ExceptionDispatchInfo exception = writeConnectionException ?? generalPurposeReadOnlyConnectionException ?? readOnlyConnectionException;

            if (exception != null)
            {
                // Rethrows with the stack trace from the original failure point, not from here.
                exception.Throw();
            }
        }

        /// <summary>
        /// Returns null on success, or the captured exception, so the caller can finish the
        /// remaining detaches before throwing.
        /// </summary>
        private static ExceptionDispatchInfo TryDetach(SQLiteDataConnection connection, IDataSource dataSource)
        {
            try
            {
                connection.Detach(dataSource);
                return null;
            }
            catch(Exception ex)
            {
                return ExceptionDispatchInfo.Capture(ex);
            }
        }

        /// <summary>
        /// Connection DataContext events
        /// </summary>
        public event EventHandler<bool> Commit;

        private void WriteConnection_Update(object sender, UpdateTable e)
        {
            // Reads the handler field once, so a subscriber removed on another thread can't make
            // the null check and the invocation see different values. The sender is this object,
            // not the inner connection.
            Volatile.Read(ref Update)?.Invoke(this, e);
        }

        private void WriteConnection_Commit(object sender, bool e)
        {
            Volatile.Read(ref Commit)?.Invoke(this, e);
        }

        /// <summary>
        /// Connection DataContext events
        /// </summary>
        public event EventHandler<UpdateTable> Update;

        #endregion


        #region Internal data connection elements

        private SQLiteDataConnection ReadOnlyConnection => ShouldUseMainThreadReadOnlyConnection
            ? mainThreadReadOnlyConnection
            : generalPurposeReadOnlyConnection;

        /// <summary>
        /// Indicates if we are currently on the main thread or not.
        /// </summary>
        private bool AreWeOnTheMainThread => Thread.CurrentThread.ManagedThreadId == mainThreadId;

        /// <summary>
        /// The thread check alone isn't enough: while the dedicated connection is disabled, the
        /// main thread also uses the general-purpose connection.
        /// </summary>
        private bool ShouldUseMainThreadReadOnlyConnection => AreWeOnTheMainThread && useDedicatedMainThreadReadOnlyConnection;

        /// <summary>
        /// Gets the data connection based on the <see cref="ExecutionContextType"/>.
        /// </summary>
        /// <param name="executionContextType">The <see cref="ExecutionContextType"/> to use.</param>
        /// <returns>The write or read connection.</returns>
        private SQLiteDataConnection GetConnection(ExecutionContextType executionContextType)
        {
            // Every context type other than ReadWrite, not just ReadOnly, gets a read-only
            // connection.
            return executionContextType == ExecutionContextType.ReadWrite
                ? writeConnection
                : ReadOnlyConnection;
        }
        #endregion

        #region Internal elements - mostly used by DataCommand, DataTransaction

        /// <summary>
        /// Adds a global prepared command by name, query and number of parameters.
        /// </summary>
        /// <param name="name">Command name</param>
        /// <param name="sql">Command SQL</param>
        /// <param name="numParameters">Number of expected parameters</param>
        internal void AddPreparedCommand(string name, string sql, int numParameters)
        {
            // Registered on every live connection, because a command by this name can later be
            // fetched from whichever connection the execution context picks.
            writeConnection.AddPreparedCommand(name, sql, numParameters);
            generalPurposeReadOnlyConnection.AddPreparedCommand(name, sql, numParameters);

            if (useDedicatedMainThreadReadOnlyConnection)
            {
                mainThreadReadOnlyConnection.AddPreparedCommand(name, sql, numParameters);
            }
        }

        /// <summary>
        /// Returns a pre-prepared command by name from the connection matching the execution context.
        /// </summary>
        /// <param name="name">Command name</param>
        /// <returns>Prepared <see cref="DataCommand"/></returns>
        internal DataCommand GetPreparedCommand(string name, IExecutionContext executionContext)
        {
            // Looks the name up on the connection chosen by the context type, so the command must
            // have been added through AddPreparedCommand.
            return this.GetConnection(executionContext.Type).GetPreparedCommand(name);
        }

        /// <summary>
        /// Creates a new <see cref="DataCommand"/> using this connection, initialized with the SQL command and number of expected parameters.
        /// </summary>
        /// <param name="sql">SQL command to be executed</param>
        /// <param name="numParameters">Number of expected parameters</param>
        /// <returns>Prepared <see cref="DataCommand"/></returns>
        internal DataCommand CreateCommand(IExecutionContext executionContext, string sql, int numParameters = 0)
        {
            return this.GetConnection(executionContext.Type).CreateCommand(sql, numParameters);
        }

        /// <summary>
        /// Returns an SQLite-style transaction on the write connection that can be used to commit or rollback statements.
        /// </summary>
        /// <returns>Usable <see cref="DbTransaction"/> instance.</returns>
        internal DbTransaction BeginTransaction()
        {
            ThrowIfDisposed();
            // Only BeginTransaction and BeginReadTransaction check for disposal; the command
            // methods do not.
            return writeConnection.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        internal DbTransaction BeginReadTransaction()
        {
            ThrowIfDisposed();
            // The read-only connection is picked by the calling thread when the transaction
            // begins, so later use of it from another thread still runs on that connection.
            return ReadOnlyConnection.BeginTransaction(IsolationLevel.ReadCommitted);
        }

        private void ThrowIfDisposed()
        {
            if (this.isDisposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        /// <summary>
        /// Can be called more than once; only the first call disposes. The write connection is
        /// disposed last, after the readers.
        /// </summary>
        public void Dispose()
        {
            if (!this.isDisposed)
            {
                // Set before disposing so that BeginTransaction fails immediately, even while the
                // connections are still closing.
                this.isDisposed = true;
                this.generalPurposeReadOnlyConnection.Dispose();
                this.mainThreadReadOnlyConnection?.Dispose();
                this.writeConnection.Dispose();
            }
        }
        #endregion
    }
}

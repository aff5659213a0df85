/*
 * Owns one SQLite connection to a data source. The connection is opened lazily on first use, with
 * WAL journaling, an unbounded busy timeout, UTC tick dates, UTF-8 text and pooling off. It keeps
 * a table of named commands, each built and prepared the first time it is fetched. Writable
 * connections also set incremental auto_vacuum, can forward commit and row-update notifications as
 * events, and checkpoint the WAL when closed. Custom IDbFunctions are bound when the connection
 * opens and unbound on Dispose, and a static set of file names permits one writable connection per
 * file in the process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using OfficeSuite.Organizer.Data.Functions;

namespace OfficeSuite.Organizer.Data.SQLiteDependent;

internal class SQLiteDataConnection : IDisposable
{
	/// <summary>
	/// Defers creating and preparing a command until Value is first read; after that the factory is
	/// released and every read returns the same command.
	/// </summary>
	private class LazyDataCommand : IDisposable
	{
		private Func<DataCommand> factory;

		private DataCommand dataCommand;

		public DataCommand Value
		{
			get
			{
				if (dataCommand == null)
				{
					// If the factory throws, nothing is stored, so the next read calls it again.
					dataCommand = factory();
					dataCommand.Prepare();
					factory = null;
				}
				return dataCommand;
			}
		}

		public LazyDataCommand(Func<DataCommand> factory)
		{
			this.factory = factory;
		}

		/// <summary>
		/// Only a command that was actually created is disposed; an entry that was never fetched
		/// created nothing.
		/// </summary>
		public void Dispose()
		{
			dataCommand?.Dispose();
		}
	}

	/// <summary>
	/// File names of the writable connections open in this process, shared by all instances and
	/// guarded by locking the set itself.
	/// </summary>
	private static HashSet<string> dbFilesInUse = new HashSet<string>();

	/// <summary>
	/// Serializes Attach, Detach and Dispose, which share the prepared commands and the connection.
	/// </summary>
	public readonly object SyncRoot = new object();

	private readonly IDataSource dataSource;

	private readonly DataConnectionOptions options;

	private readonly IEnumerable<IDbFunction> functions;

	private readonly bool readOnly;

	/// <summary>
	/// Opens the SQLite connection on first access of Connection rather than in the constructor.
	/// </summary>
	private Lazy<SQLiteConnection> sqliteConnectionLazy;

	/// <summary>
	/// Named commands, guarded by locking the dictionary itself; registering a name twice throws
	/// from Dictionary.Add.
	/// </summary>
	private Dictionary<string, LazyDataCommand> preparedCommandMapping = new Dictionary<string, LazyDataCommand>();

	/// <summary>
	/// Kept so that Dispose can unbind each function it bound.
	/// </summary>
	private readonly List<SQLiteFunctionAttribute> boundFunctionAttributes = new List<SQLiteFunctionAttribute>();

	private SQLiteConnection Connection => sqliteConnectionLazy.Value;

	public event EventHandler<bool> Commit;

	public event EventHandler<UpdateTable> Update;

	/// <summary>
	/// A writable connection throws here if its file name is already registered, and registers it
	/// otherwise; no database is opened yet.
	/// </summary>
	public SQLiteDataConnection(IDataSource dataSource, DataConnectionOptions options, IEnumerable<IDbFunction> functions, bool readOnly)
	{
		this.dataSource = dataSource;
		this.options = options;
		this.functions = functions;
		this.readOnly = readOnly;
		sqliteConnectionLazy = new Lazy<SQLiteConnection>(CreateSQLiteConnection, false);
		VerifyNoOtherDbConnectionInUse();
		AddToDbFilesInUse();
	}

	/// <summary>
	/// Reading Connection opens the database if this is the first use.
	/// </summary>
	public SQLiteTransaction BeginTransaction(IsolationLevel isolationLevel)
	{
		return Connection.BeginTransaction(isolationLevel);
	}

	/// <summary>
	/// The ATTACH command is registered once under a fixed name and then reused, with the source's
	/// file name and schema name bound as parameters 0 and 1; holding SyncRoot keeps two callers
	/// from setting parameters on the shared command at the same time.
	/// </summary>
	public void Attach(IDataSource attachSource)
	{
		lock (SyncRoot)
		{
			DataCommand preparedCommand;
			// GetPreparedCommand returns null only while the name is not yet registered, which is
			// how the first call knows to register it.
			if ((preparedCommand = GetPreparedCommand("attach_53498543")) == null)
			{
				AddPreparedCommand("attach_53498543", $"{"ATTACH DATABASE"} {DataCommand.GetParameterName(0)} AS {DataCommand.GetParameterName(1)};", 2);
				preparedCommand = GetPreparedCommand("attach_53498543");
			}
			preparedCommand.SetParameter(0, attachSource.FileName);
			preparedCommand.SetParameter(1, attachSource.SchemaName);
			preparedCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// The command is registered on first use like ATTACH, and the schema name is bound as its one
	/// parameter.
	/// </summary>
	public void Detach(IDataSource dataSource)
	{
		lock (SyncRoot)
		{
			DataCommand preparedCommand;
			if ((preparedCommand = GetPreparedCommand("detach_23423422")) == null)
			{
				AddPreparedCommand("detach_23423422", "DETACH DATABASE " + DataCommand.GetParameterName(0) + ";", 1);
				preparedCommand = GetPreparedCommand("detach_23423422");
			}
			preparedCommand.SetParameter(0, dataSource.SchemaName);
			preparedCommand.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Each function is described by an attribute holding its argument count, kind and name, and is
	/// bound through a wrapper that calls it.
	/// </summary>
	private void BindFunctions(SQLiteConnection connection, IEnumerable<IDbFunction> functions)
	{
		foreach (IDbFunction function in functions)
		{
			SQLiteFunctionAttribute sQLiteFunctionAttribute = new SQLiteFunctionAttribute
			{
				Arguments = function.ArgumentsCount,
				FuncType = function.FunctionType.ToFunctionType(),
				Name = function.Name
			};
			connection.BindFunction(sQLiteFunctionAttribute, new SQLiteFunctionWrapper(function));
			boundFunctionAttributes.Add(sQLiteFunctionAttribute);
		}
	}

	/// <summary>
	/// The SQL is not compiled here; the command is created and prepared the first time
	/// GetPreparedCommand asks for this name.
	/// </summary>
	public void AddPreparedCommand(string name, string sql, int numParameters)
	{
		lock (preparedCommandMapping)
		{
			preparedCommandMapping.Add(name, new LazyDataCommand(() => CreateCommand(sql, numParameters)));
		}
	}

	public void AddPreparedCommand(string name, Func<DataCommand> factory)
	{
		lock (preparedCommandMapping)
		{
			preparedCommandMapping.Add(name, new LazyDataCommand(factory));
		}
	}

	/// <summary>
	/// Reading Connection opens the database if needed; the command takes this connection's
	/// read-only flag.
	/// </summary>
	public DataCommand CreateCommand(string sql, int numParameters)
	{
		return new DataCommand(sql, Connection, readOnly, numParameters);
	}

	/// <summary>
	/// Returns null for a name that is not registered; the first call for a registered name creates
	/// and prepares its command while holding the dictionary lock.
	/// </summary>
	public DataCommand GetPreparedCommand(string name)
	{
		lock (preparedCommandMapping)
		{
			if (preparedCommandMapping.TryGetValue(name, out var value))
			{
				return value.Value;
			}
		}
		return null;
	}

	/// <summary>
	/// A null or empty file name opens an in-memory database instead of a file.
	/// </summary>
	private SQLiteConnection CreateSQLiteConnection()
	{
		SQLiteConnection sQLiteConnection = new SQLiteConnection(new SQLiteConnectionStringBuilder
		{
			DataSource = (string.IsNullOrEmpty(dataSource.FileName) ? ":memory:" : dataSource.FileName),
			ReadOnly = readOnly,
			Version = 3,
			Pooling = false,
			ForeignKeys = true,
			JournalMode = SQLiteJournalModeEnum.Wal,
			BusyTimeout = int.MaxValue,
			DateTimeKind = DateTimeKind.Utc,
			SyncMode = SynchronizationModes.Normal,
			UseUTF16Encoding = false,
			DateTimeFormat = SQLiteDateFormats.Ticks
		}.ToString());
		sQLiteConnection.Open();
		using (SQLiteCommand foreignKeysCommand = new SQLiteCommand("PRAGMA foreign_keys=ON;", sQLiteConnection))
		{
			// The served System.Data.SQLite leaves the ForeignKeys setting of the connection string unapplied.
			foreignKeysCommand.ExecuteNonQuery();
		}
		if (options.HasFlag(DataConnectionOptions.LoadFts5))
		{
			// The SQLite that System.Data.SQLite loads has FTS5 built in.
		}
		// Read-only connections skip this block, so they neither raise events nor set auto_vacuum.
		if (!readOnly)
		{
			if (options.HasFlag(DataConnectionOptions.RaiseEvents))
			{
				sQLiteConnection.Commit += Connection_Commit;
				sQLiteConnection.Update += Connection_Update;
			}
			using (SQLiteCommand sQLiteCommand = new SQLiteCommand(sQLiteConnection))
			{
				// auto_vacuum is set on writable connections only. Foreign keys are switched on here as
				// well, as the served System.Data.SQLite does not apply the ForeignKeys keyword.
				sQLiteCommand.CommandText = "PRAGMA auto_vacuum=incremental; PRAGMA foreign_keys=ON;";
				sQLiteCommand.ExecuteNonQuery();
			}
		}
		// Functions are bound last, on every connection, whether read-only or not.
		BindFunctions(sQLiteConnection, functions);
		return sQLiteConnection;
	}

	/// <summary>
	/// Passes on the library's AbortTransaction flag as the event's value.
	/// </summary>
	private void Connection_Commit(object sender, CommitEventArgs e)
	{
		this.Commit?.Invoke(this, e.AbortTransaction);
	}

	/// <summary>
	/// This cast keeps the number, so UpdateEventType must keep SQLite's values for delete, insert
	/// and update.
	/// </summary>
	private void Connection_Update(object sender, UpdateEventArgs e)
	{
		this.Update?.Invoke(this, new UpdateTable(e.Database, e.Table, (UpdateEventType)e.Event, e.RowId));
	}

	/// <summary>
	/// Prepared commands are disposed first. The connection is touched only if it was ever created,
	/// so an unused instance never opens a database just to close it. A writable connection is
	/// checkpointed, each bound function is unbound, the connection is disposed, and the file name
	/// is unregistered in every case.
	/// </summary>
	public void Dispose()
	{
		lock (SyncRoot)
		{
			lock (preparedCommandMapping)
			{
				foreach (LazyDataCommand value in preparedCommandMapping.Values)
				{
					value.Dispose();
				}
			}
			if (sqliteConnectionLazy.IsValueCreated)
			{
				SQLiteConnection connection = Connection;
				if (!readOnly && connection != null)
				{
					using (SQLiteCommand sQLiteCommand = new SQLiteCommand(connection))
					{
						// A full checkpoint copies the WAL contents back into the database file
						// before the connection closes.
						sQLiteCommand.CommandText = "PRAGMA wal_checkpoint(FULL)";
						sQLiteCommand.ExecuteNonQuery();
					}
				}
				if (connection != null)
				{
					foreach (SQLiteFunctionAttribute boundFunctionAttribute in boundFunctionAttributes)
					{
						// Unbinding errors are swallowed so that the remaining functions are still
						// unbound and the connection is still disposed.
						try
						{
							connection.UnbindFunction(boundFunctionAttribute);
						}
						catch
						{
						}
					}
					boundFunctionAttributes.Clear();
				}
				connection?.Dispose();
			}
			RemoveFromDbFilesInUse();
		}
	}

	/// <summary>
	/// Read-only connections are never checked; file names are compared as exact strings.
	/// </summary>
	private void VerifyNoOtherDbConnectionInUse()
	{
		if (!readOnly)
		{
			lock (dbFilesInUse)
			{
				if (dbFilesInUse.Contains(dataSource.FileName))
				{
					throw new InvalidOperationException("There is already opened connection for " + dataSource.FileName);
				}
			}
		}
	}

	private void AddToDbFilesInUse()
	{
		if (!readOnly)
		{
			lock (dbFilesInUse)
			{
				dbFilesInUse.Add(dataSource.FileName);
			}
		}
	}

	private void RemoveFromDbFilesInUse()
	{
		if (!readOnly)
		{
			lock (dbFilesInUse)
			{
				dbFilesInUse.Remove(dataSource.FileName);
			}
		}
	}
}

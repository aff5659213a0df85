/*
 * Wraps a System.Data.SQLite incremental blob on the row that a command selects. CreateBlob runs
 * the command with key info and takes the rowid and database name from the first row. It opens the
 * blob read-only when the execution context only reads. The wrapper then passes reads, writes,
 * closing and disposal straight to the library blob.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace OfficeSuite.Organizer.Data.SQLiteDependent;

internal class Blob : IBlob, IDisposable
{
	private SQLiteBlob blob;

	private bool disposedValue;

	public static Blob CreateBlob(IExecutionContext executionContext, DataCommand command, string tableName, string columnName)
	{
		using (IDataReader dataReader = executionContext.ExecuteReader(command, CommandBehavior.KeyInfo, null))
		{
			// The reader must be a SQLiteDataReaderWrapper, because the database name of the
			// column comes from it; any other reader makes this cast throw.
			SQLiteDataReaderWrapper sQLiteDataReaderWrapper = (SQLiteDataReaderWrapper)(object)dataReader;
			// When the command finds no row there is nothing to open, so the result is null.
			if (!dataReader.Read())
			{
				return null;
			}
			DateTime now = DateTime.Now;
			// Opening is retried while SQLite reports Busy, for up to one minute from the first
			// try. Any other SQLite error is rethrown, and when the minute runs out the loop ends
			// and null is returned.
			while (now.AddMinutes(1.0) > DateTime.Now)
			{
				try
				{
					// Column 0 of the first row must hold the rowid, because its value picks the
					// blob's row and its database name picks the schema.
					return new Blob(command.Connection, sQLiteDataReaderWrapper.GetDatabaseName(0), tableName, columnName, dataReader.GetInt64(0), executionContext.Type == ExecutionContextType.Read);
				}
				catch (SQLiteException ex)
				{
					if (ex.ResultCode != SQLiteErrorCode.Busy)
					{
						throw;
					}
				}
			}
		}
		return null;
	}

	private Blob(SQLiteConnection connection, string databaseName, string tableName, string columnName, long rowId, bool readOnly)
	{
		blob = SQLiteBlob.Create(connection, databaseName, tableName, columnName, rowId, readOnly);
	}

	public int GetCount()
	{
		return blob.GetCount();
	}

	public void Read(byte[] buffer, int count, int offset)
	{
		blob.Read(buffer, count, offset);
	}

	public void Write(byte[] buffer, int count, int offset)
	{
		blob.Write(buffer, count, offset);
	}

	public void Close()
	{
		blob.Close();
	}

	/// <summary>
	/// Releases the library blob only on the first call; later calls do nothing.
	/// </summary>
	protected virtual void Dispose(bool disposing)
	{
		if (!disposedValue)
		{
			if (disposing)
			{
				blob?.Dispose();
			}
			disposedValue = true;
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
	}
}

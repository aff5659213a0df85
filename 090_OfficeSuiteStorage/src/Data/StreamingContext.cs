/*
 * Lets callers open a blob column of the reader's current row as a read-only or writable stream,
 * found by column name. Disposing the context disposes the reader.
 */
using System;
using System.Data.SQLite;

namespace OfficeSuite.Storage.Data
{
    public class StreamingContext : IDisposable
    {
        private readonly SQLiteDataReader dataReader;
        private readonly string[] columnNames;
        private bool disposedValue;

        public StreamingContext(SQLiteDataReader dataReader, string[] columnNames)
        {
            this.dataReader = dataReader;
            this.columnNames = columnNames;
        }

        /// <summary>
        /// Passing true to GetBlob opens the blob read-only.
        /// </summary>
        public SQLiteBlobReadonlyStream GetReadOnlyStream(string blobColumnName) => new SQLiteBlobReadonlyStream(new Blob(dataReader.GetBlob(GetIndexForColumnName(blobColumnName), true)));

        public SQLiteBlobWriteableStream GetWriteableStream(string blobColumnName) => GetWriteableStreamInternal(blobColumnName);

        private SQLiteBlobWriteableStream GetWriteableStreamInternal(string blobColumnName)
        {
            // Attempts repeat with no pause while SQLite reports Busy, for about one minute after
            // this start time. Any other exception escapes at once.
            var runUntil = DateTime.Now;
            SQLiteBlobWriteableStream stream = null;
            while (runUntil.AddMinutes(1) > DateTime.Now)
            {
                try
                {
                    stream = CreateSQLiteBlobWriteableStream(blobColumnName);
                }
                catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.Busy)
                {
                    continue;
                }

                break;
            }

            // If the minute passes with every attempt busy, one last attempt runs outside the
            // catch, so a Busy error then reaches the caller.
            return stream ?? CreateSQLiteBlobWriteableStream(blobColumnName);
        }

        private SQLiteBlobWriteableStream CreateSQLiteBlobWriteableStream(string blobColumnName)
            => new SQLiteBlobWriteableStream(new Blob(dataReader.GetBlob(GetIndexForColumnName(blobColumnName), false)));

        private int GetIndexForColumnName(string name)
        {
            for (int i = 0; i < columnNames.Length; ++i)
            {
                // Matching ignores case, so "data" finds "Data".
                if (columnNames[i].Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    // Reader ordinals are one past the array position, so columnNames[0] maps to
                    // reader column 1.
                    return i + 1;
                }
            }

            throw new ArgumentException("Requested blobColumnName cannot be found in columnNames list of the StreamingBlobRepository");
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    dataReader?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose() => Dispose(true);
    }
}

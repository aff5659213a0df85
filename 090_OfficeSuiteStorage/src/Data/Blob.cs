/*
 * Wraps a System.Data.SQLite SQLiteBlob behind IBlob and passes count, read, write and close calls
 * straight through to it. It can open the blob handle itself from a connection, database, table,
 * column and row id, or adopt a handle that was already created. Dispose releases the wrapped
 * handle once, guarded by a flag.
 */
using System;
using System.Data.SQLite;

namespace OfficeSuite.Storage.Data
{
    internal class Blob : IBlob
    {
        private SQLiteBlob blob;

        public Blob(
            SQLiteConnection connection,
            string databaseName,
            string tableName,
            string columnName,
            long rowId,
            bool readOnly)
        {
            blob = SQLiteBlob.Create(
                connection,
                databaseName,
                tableName,
                columnName,
                rowId,
                readOnly);
        }

        public Blob(SQLiteBlob blob)
        {
            this.blob = blob;
        }

        public int GetCount()
        {
            return blob.GetCount();
        }

        /// <summary>
        /// As the stream classes call it, the third argument is the byte position inside the blob,
        /// not an index into buffer.
        /// </summary>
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

        #region IDisposable Support

        private bool disposedValue = false;

        /// <summary>
        /// Only Dispose(true) disposes the wrapped blob; any later call finds disposedValue set and
        /// does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    blob.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}

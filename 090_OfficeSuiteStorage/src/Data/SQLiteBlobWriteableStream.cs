using System;
using System.Buffers;
using System.IO;
using QuareFen;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// A stream allowing read and (NOT extend, ONLY update) write to SQLiteBlob
    /// </summary>
    public class SQLiteBlobWriteableStream : SQLiteBlobReadonlyStream
    {
        /// <summary>
        /// Creates a new SqliteBlobStream using argument blob
        /// </summary>
        /// <param name="blob"></param>
        public SQLiteBlobWriteableStream(IBlob blob) : base(blob)
        {
            Guard.ArgumentIsNotNull(blob);
        }

        /// <summary>
        /// Returns true always
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Write data into the SQLite BLOB
        /// </summary>
        /// <param name="buffer">An array of bytes to be written to the stream</param>
        /// <param name="offset">The byte offset within buffer from which to begin copying to the stream</param>
        /// <param name="count">The number of bytes to write</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset", "offset must be positive value");

            if (count < 0)
                throw new ArgumentOutOfRangeException("count", "count must be positive value");

            if (buffer.Length - offset < count)
                throw new ArgumentException("buffer.Length - offset < count");

            // check from overflow
            if (position + count < 0)
                throw new IOException("Stream is too long");

            // Writes may only overwrite bytes inside the fixed blob. Example: length 100, position
            // 90, count 20 gives 110, which is rejected and writes nothing.
            if (position + count > length)
                throw new ArgumentException("Attempt to write outside SQLiteBlob buffer. position + count > length");

            if (offset == 0)
            {
                // IBlob.Write takes no source offset, so only a zero offset can write from the
                // caller's buffer directly.
                blob.Write(buffer, count, position);
            }
            else
            {
                var pool = ArrayPool<byte>.Shared;
                // Copies count bytes from offset so the data starts at index 0. The rented array
                // may be longer, and only count bytes are written.
                var row = pool.Rent(count);
                try
                {
                    Buffer.BlockCopy(buffer, offset, row, 0, count);
                    blob.Write(row, count, position);
                }
                finally
                {
                    pool.Return(row);
                }

            }
            // Advances only after the write returns without an exception.
            position += count;
        }
    }
}

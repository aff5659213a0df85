using System;
using System.Buffers;
using QuareFen;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// Allows to read data from SQLite blob, writing can be allowed by inheriting this class
    /// </summary>
    public class SQLiteBlobReadonlyStream : SQLiteBlobStream
    {
        /// <summary>
        /// The blob length is read once in the base constructor and stays fixed.
        /// </summary>
        public SQLiteBlobReadonlyStream(IBlob blob) : base(blob)
        {

        }

        /// <summary>
        /// Returns true always
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Returns false always
        /// </summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a sequence of bytes from the SQLite BLOB and advances the position within the stream by the number of bytes read
        /// </summary>
        /// <param name="buffer">An array of bytes to be written to on return from the stream</param>
        /// <param name="offset">The byte offset in buffer at which to begin writing</param>
        /// <param name="count">The maximum number of bytes to write</param>
        /// <returns>The total number of bytes written into the buffer</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null) // avoids an ArgumentNullException in SQLiteBlob.Read
                throw new ArgumentNullException("buffer");

            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");

            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            if (buffer.Length - offset < count)
                throw new ArgumentException("Invalid offset");

            // Bytes left from position. Example: length 100, position 90, count 32 gives n = 10.
            int n = length - position;

            if (n > count)
                n = count;

            // At or past the end, or with count 0, returns 0 without touching the blob, which is
            // the Stream end-of-data signal.
            if (n <= 0)
                return 0;

            if (offset == 0)
            {
                // Since SQLiteBlob.Read() does not allow for specifying an offset, the only way to do this is 
                // if the caller has set "offset" to zero.
                Guard.Against<ArgumentException>(position + n < 0, "position + n < 0");

                // Reads straight into the caller's buffer, starting at blob offset position.
                blob.Read(buffer, n, position);
            }
            else
            {
                var pool = ArrayPool<byte>.Shared;
                // The rented array may be longer than n. Only its first n bytes are read and
                // copied.
                var buf = pool.Rent(n);

                try
                {
                    blob.Read(buf, n, position);

                    // NOTE: Now, handle the special case where the caller specified a non-zero offset.  We will use 
                    //       the supplied byte array as a work buffer, copying from it to the specified position within 
                    //       the caller-provided buffer afterward.
                    Buffer.BlockCopy(buf, 0, buffer, offset, n);
                }
                finally
                {
                    pool.Return(buf);
                }
            }

            // Advances by the bytes actually read, so a read never moves position past length.
            position += n;

            return n;
        }

        /// <summary>
        /// NOT IMPLEMENTED. Use SqliteBlobWriteableStream.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotImplementedException("Use SqliteBlobWriteableStream");
        }
    }
}

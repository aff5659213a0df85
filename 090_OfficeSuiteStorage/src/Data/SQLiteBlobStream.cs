/*
 * Seekable Stream over a fixed-size IBlob. The blob length is read once at construction, and an
 * int cursor tracks the position. Read copies bytes from the blob at the cursor and advances it,
 * and Seek moves the cursor within 0..length. SetLength is refused because the blob size cannot
 * change. Disposing the stream closes and disposes the blob, so the stream owns it.
 */
using System;
using System.IO;
using QuareFen;

namespace OfficeSuite.Storage.Data
{
    public abstract class SQLiteBlobStream : Stream
    {
        /// <summary>
        /// Owned by the stream: closed and disposed in Dispose.
        /// </summary>
        protected readonly IBlob blob;
        protected int position;
        /// <summary>
        /// Fixed at construction, because a SQLite blob handle cannot change size.
        /// </summary>
        protected readonly int length;

        public SQLiteBlobStream(IBlob blob)
        {
            this.blob = blob;
            length = blob.GetCount();
        }

        /// <summary>
        /// Returns always true
        /// </summary>
        public override bool CanSeek => true;

        /// <summary>
        /// The current length of SQLiteBlob.
        /// </summary>
        public override long Length => length;

        /// <summary>
        /// The current position within the stream.
        /// </summary>
        public override long Position
        {
            get => position;
            set
            {
                // Caps values at int.MaxValue before the cast, since 2^31 would otherwise wrap to
                // a negative int.
                if (value > int.MaxValue)
                    throw new ArgumentOutOfRangeException("SQLite blob has max size is 2^31 - 1 (int.MaxValue)");

                position = (int)value;
            }
        }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");

            if (count < 0)
                throw new ArgumentOutOfRangeException("count");

            if (buffer.Length - offset < count)
                throw new ArgumentException("Invalid offset");

            // Bytes left, capped at count. With length 100, position 90 and count 32, n is 10 and
            // position ends at 100; the next call gets 0, which signals the end of the stream.
            int n = length - position;

            if (n > count)
                n = count;

            if (n > 0)
            {
                Guard.Against<ArgumentException>(position + n < 0, "position + n < 0");
                blob.Read(buffer, n, position);
                position += n;
            }

            return n;
        }

        public override long Seek(long offset, SeekOrigin loc)
        {
            // Checked before the origin, so any offset above length throws whatever loc is.
            if (offset > length)
                throw new ArgumentOutOfRangeException("offset",
                    "offset must be <= length");

            switch (loc)
            {
                case SeekOrigin.Begin:
                    // Offset is already at most length, which fits in an int; only a negative
                    // offset is rejected here.
                    long tempPosition = unchecked((int)offset);
                    if (offset < 0 || tempPosition < 0)
                        throw new IOException("Seek before begin");

                    position = (int)tempPosition;
                    break;
                case SeekOrigin.Current:
                    // Int arithmetic, so a wrapped sum turns negative and is caught below. From
                    // position 50, offset -60 gives -10 and throws; from 80, offset 30 on length
                    // 100 gives 110 and throws.
                    tempPosition = unchecked(position + (int)offset);
                    if (tempPosition < 0)
                        throw new IOException("Seek before begin");

                    if (tempPosition > length)
                        throw new IOException("offset + position > length");

                    position = (int)tempPosition;
                    break;
                case SeekOrigin.End:
                    // Only zero or negative offsets stay in range: on length 100, offset -20 gives
                    // position 80, while any positive offset passes 100 and throws.
                    tempPosition = unchecked(length + (int)offset);

                    if (tempPosition < 0)
                        throw new IOException("Seek before begin");

                    if (tempPosition > length)
                        throw new IOException("offset + position > length");

                    position = (int)tempPosition;
                    break;
                default:
                    throw new ArgumentException("Invalid Seek origin");
            }

            Guard.Against<ArgumentException>(position < 0, "position < 0");
            return position;
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException("SQLiteBlob has fixed length");
        }

        /// <summary>
        /// Close runs before Dispose on the blob, and base.Dispose runs in finally even if either
        /// of them throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    blob?.Close();
                    blob?.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}

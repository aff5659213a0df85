/*
 * Exposes a fixed-size blob through the Stream API. The length is read once from the blob at
 * construction, and a single int cursor is shared by reads, writes and seeks. Subclasses only
 * decide CanRead and CanWrite. Read and Write pass their byte count and the cursor to the blob,
 * and they stage through a pooled array when the caller's offset is not zero. Disposing the stream
 * closes and disposes the blob, so the stream owns it.
 */
using System;
using System.IO;
using System.Buffers;
using static QuareFen.Guard;

namespace OfficeSuite.Organizer.Data
{
    public abstract class BlobStream : Stream
    {
        protected readonly IBlob blob;
        protected int position;
        /// <summary>
        /// Cached from GetCount at construction, and SetLength throws, so every bound check in
        /// Read, Write and Seek relies on this value.
        /// </summary>
        protected readonly int length;

        public BlobStream(IBlob blob)
        {
            this.blob = blob;
            length = this.blob.GetCount();
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override long Length
        {
            get { return length; }
        }

        public override long Position
        {
            get { return position; }
            set
            {
                // The cursor is an int, so a position above int.MaxValue is refused rather than
                // truncated by the cast below.
                if (value > int.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("SQLite blob has max size is 2^31 - 1 (int.MaxValue)");
                }
                position = (int)value;
            }
        }

        public override void Flush()
        {

        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("Invalid offset");
            }
            // if we are at end of blob stream, just return 0
            int nBytes = length - position;
            // Clamp to what is left: with length 100, position 90 and count 32, nBytes becomes 10,
            // so 10 is returned and the next call returns 0.
            if (nBytes > count)
            {
                nBytes = count;
            }
            if (nBytes <= 0)
            {
                return 0;
            }

            // The blob call fills the buffer from index zero, so a zero offset can read straight
            // into the caller's array.
            if (offset == 0)
            {
                Against<ArgumentException>(position + nBytes < 0, "position + n < 0");
                blob.Read(buffer, nBytes, position);
            }
            else
            {
                // offset != 0, we should copy buffer in the given range
                ArrayPool<byte> pool = ArrayPool<byte>.Shared;
                // Rent may return a larger array, so only the first nBytes are copied; the finally
                // block returns the array even if the blob read throws.
                byte[] lastBuffer = pool.Rent(nBytes);
                try
                {
                    blob.Read(lastBuffer, nBytes, position);
                    Buffer.BlockCopy(lastBuffer, 0, buffer, offset, nBytes);
                }
                finally
                {
                    pool.Return(lastBuffer);
                }
            }

            position += nBytes;
            return nBytes;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "offset must be positive value");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "count must be positive value");
            }

            if (buffer.Length - offset < count)
            {
                throw new ArgumentException("buffer.Length - offset < count");
            }

            // A sum that wraps past int.MaxValue turns negative, and that case is reported as an
            // over-long stream.
            if (position + count < 0)
            {
                throw new IOException("Stream is too long");
            }
            // Writes never grow the blob: with length 100 and position 95, writing 10 bytes throws
            // instead of writing 5.
            if (position + count > length)
            {
                throw new ArgumentException("Attempt to write outside SQLiteBlob buffer. position + count > length");
            }

            if (offset == 0)
            {
                blob.Write(buffer, count, position);
            }
            else
            {
                // offset != 0, we should copy buffer in the given range
                ArrayPool<byte> pool = ArrayPool<byte>.Shared;
                // The slice is copied to the front of a rented array because the blob write takes
                // its bytes from index zero.
                byte[] x = pool.Rent(count);
                try
                {
                    Buffer.BlockCopy(buffer, offset, x, 0, count);
                    blob.Write(x, count, position);
                }
                finally
                {
                    pool.Return(x);
                }
            }

            position += count;
        }

        public override long Seek(long offset, SeekOrigin loc)
        {
            // soft tests
            if (offset > length)
            {
                throw new ArgumentOutOfRangeException("offset", "offset must be <= length");
            }

            switch (loc)
            {
                case SeekOrigin.Begin:
                    {
                        int tempPosition = unchecked((int)offset);
                        if (offset < 0 || tempPosition < 0)
                            throw new IOException("Seek before begin");
                        position = tempPosition;
                        break;
                    }
                case SeekOrigin.Current:
                    {
                        // Relative to the cursor: with length 100 and position 40, offset -10
                        // lands at 30, while offset 70 gives 110 and throws.
                        int tempPosition = unchecked(position + (int)offset);
                        if (tempPosition < 0)
                            throw new IOException("Seek before begin");
                        if (tempPosition > length)
                            throw new IOException("offset + position > length");
                        position = tempPosition;
                        break;
                    }
                case SeekOrigin.End:
                    {
                        // Offsets from the end are normally negative: offset -20 on a 100-byte
                        // blob moves the cursor to 80.
                        int tempPosition = unchecked(length + (int)offset);
                        if (tempPosition < 0)
                            throw new IOException("Seek before begin");
                        if (tempPosition > length)
                            throw new IOException("offset + position > length");
                        position = tempPosition;
                        break;
                    }
                default:
                    throw new ArgumentException("Invalid Seek origin");
            }

            Against<ArgumentException>(position < 0, "position < 0");
            return position;
        }

        public override void SetLength(long value)
        {
            // The blob's size is fixed for the life of the stream, so resizing is refused.
            throw new NotImplementedException("SQLiteBlob has fixed length");
        }

        /// <summary>
        /// Reads the whole blob no matter where the cursor is, and leaves position unchanged.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[length];
            blob.Read(result, length, 0);
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The blob is closed and then disposed only on explicit disposal, and the base
                    // dispose still runs if either call throws.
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

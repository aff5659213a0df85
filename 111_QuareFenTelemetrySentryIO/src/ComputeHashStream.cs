using System;
using System.IO;

namespace QuareFen.Telemetry.SentryIO
{
    /// <summary>
    /// A write-only stream that keeps a 32-bit FNV-1a hash of the bytes written to it.
    /// </summary>
    internal sealed class ComputeHashStream : Stream
    {
        private uint hash = 2166136261;
        private long length;

        public int Hash => unchecked((int)hash);

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                hash = unchecked((hash ^ buffer[i]) * 16777619);
            }
            length += count;
        }

        public override bool CanRead => false;

        public override bool CanSeek => false;

        public override bool CanWrite => true;

        public override long Length => length;

        public override long Position { get => length; set => throw new NotSupportedException(); }

        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();
    }
}

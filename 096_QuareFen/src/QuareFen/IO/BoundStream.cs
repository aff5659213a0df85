using System;
using System.IO;

namespace QuareFen.IO;

/// <summary>
/// A read-only, seekable window [start, end) of another seekable stream, e.g. a package stored uncompressed
/// inside a bundle: position 0 is the outer stream's start.
/// </summary>
public sealed class BoundStream : Stream
{
    private readonly Stream superStream;
    private readonly long start;
    private readonly long end;
    private readonly bool leaveOpen;
    private long position;

    public BoundStream(Stream superStream, long start, long end, bool leaveOpen)
    {
        if (start < 0 || end < start)
        {
            throw new ArgumentOutOfRangeException(nameof(end));
        }

        this.superStream = superStream ?? throw new ArgumentNullException(nameof(superStream));
        this.start = start;
        this.end = end;
        this.leaveOpen = leaveOpen;
    }

    public override bool CanRead => true;
    public override bool CanSeek => true;
    public override bool CanWrite => false;
    public override long Length => end - start;

    public override long Position
    {
        get => position;
        set => Seek(value, SeekOrigin.Begin);
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        count = (int)Math.Max(0, Math.Min(count, Length - position));
        if (count == 0)
        {
            return 0;
        }

        superStream.Position = start + position;
        int read = superStream.Read(buffer, offset, count);
        position += read;
        return read;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        long target = origin switch
        {
            SeekOrigin.Begin => offset,
            SeekOrigin.Current => position + offset,
            _ => Length + offset,
        };
        if (target < 0)
        {
            throw new IOException("An attempt was made to move the position before the beginning of the stream.");
        }

        position = target;
        return position;
    }

    public override void Flush()
    {
    }

    public override void SetLength(long value) => throw new NotSupportedException();

    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing && !leaveOpen)
        {
            superStream.Dispose();
        }

        base.Dispose(disposing);
    }
}

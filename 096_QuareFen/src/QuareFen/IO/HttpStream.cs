using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.IO;

public sealed class RangeDownloadedEventArgs : EventArgs
{
    public RangeDownloadedEventArgs(long offset, long length)
    {
        Offset = offset;
        Length = length;
    }

    public long Offset { get; }

    public long Length { get; }
}

/// <summary>
/// A read-only, seekable view of a file on an HTTP server, kept in a cache stream. With range downloads (and a
/// server that takes them) only the ranges that reads reach are fetched, at least bufferSize bytes at a time;
/// otherwise the whole file is fetched when the stream is made.
/// </summary>
public sealed class HttpStream : Stream
{
    private readonly HttpClient client;
    private readonly Uri uri;
    private readonly Stream cache;
    private readonly int bufferSize;
    private readonly List<(long Start, long End)> downloaded = new();
    private long position;

    private HttpStream(HttpClient client, Uri uri, Stream cache, int bufferSize, long length)
    {
        this.client = client;
        this.uri = uri;
        this.cache = cache;
        this.bufferSize = Math.Max(bufferSize, 1);
        Length = length;
    }

    public event EventHandler<RangeDownloadedEventArgs> RangeDownloaded;

    /// <param name="cookieContainerBytes">The cookies to send, as a serialized <see cref="CookieContainer"/>; null for none.</param>
    public static async Task<HttpStream> CreateAsync(Uri uri, Stream cache, bool useRangeDownloads, int bufferSize,
        byte[] cookieContainerBytes, CancellationToken cancellationToken)
    {
        var handler = new HttpClientHandler();
        if (cookieContainerBytes != null)
        {
            using var cookies = new MemoryStream(cookieContainerBytes);
            handler.CookieContainer = (CookieContainer)new BinaryFormatter().Deserialize(cookies);
        }

        var client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
        try
        {
            using (var head = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri), cancellationToken).ConfigureAwait(false))
            {
                head.EnsureSuccessStatusCode();
                long? length = head.Content.Headers.ContentLength;
                if (useRangeDownloads && length.HasValue && head.Headers.AcceptRanges.Contains("bytes"))
                {
                    return new HttpStream(client, uri, cache, bufferSize, length.Value);
                }
            }

            using var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using (var body = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
            {
                cache.Position = 0;
                await body.CopyToAsync(cache, 81920, cancellationToken).ConfigureAwait(false);
            }

            var stream = new HttpStream(client, uri, cache, bufferSize, cache.Length);
            stream.downloaded.Add((0, cache.Length));
            return stream;
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }

    public override bool CanRead => true;
    public override bool CanSeek => true;
    public override bool CanWrite => false;
    public override long Length { get; }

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

        EnsureDownloaded(position, position + count);
        cache.Position = position;
        int read = cache.Read(buffer, offset, count);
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

    /// <summary>
    /// Fetches each gap of [start, end) that the cache lacks, widened to bufferSize bytes within the file.
    /// </summary>
    private void EnsureDownloaded(long start, long end)
    {
        long next = start;
        while (next < end)
        {
            var covering = downloaded.Find(r => r.Start <= next && next < r.End);
            if (covering != default)
            {
                next = covering.End;
                continue;
            }

            long gapEnd = Math.Min(Length, Math.Max(end, next + bufferSize));
            foreach (var range in downloaded)
            {
                if (range.Start > next && range.Start < gapEnd)
                {
                    gapEnd = range.Start;
                }
            }

            DownloadRange(next, gapEnd);
            next = gapEnd;
        }
    }

    private void DownloadRange(long start, long end)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, uri);
        request.Headers.Range = new RangeHeaderValue(start, end - 1);
        using var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
        if (response.StatusCode != HttpStatusCode.PartialContent)
        {
            throw new IOException($"The server answered {(int)response.StatusCode} to a range request for {uri}.");
        }

        var bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
        if (bytes.Length != end - start)
        {
            throw new IOException($"The server sent {bytes.Length} bytes for a range of {end - start}.");
        }

        cache.Position = start;
        cache.Write(bytes, 0, bytes.Length);
        downloaded.Add((start, end));
        RangeDownloaded?.Invoke(this, new RangeDownloadedEventArgs(start, end - start));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            client.Dispose();
            cache.Dispose();
        }

        base.Dispose(disposing);
    }
}

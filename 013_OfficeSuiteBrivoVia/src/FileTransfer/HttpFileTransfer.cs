using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.FileTransfer;

/// <summary>
/// Moves file bodies to and from the addresses that the service hands out; every request carries the product's
/// user agent, and an answer that is no success throws <see cref="HttpRequestException"/>.
/// </summary>
public class HttpFileTransfer : IHttpFileTransfer
{
    private const int BufferSize = 81920;

    private readonly IHttpRequestHeaderUserAgent userAgent;

    public HttpFileTransfer(IHttpRequestHeaderUserAgent userAgent)
    {
        this.userAgent = userAgent;
    }

    public async Task DownloadFileAsync(string url, string path, CancellationToken token)
    {
        using var client = CreateClient();
        using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        using var source = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        using var target = new FileStream(path, FileMode.Create, FileAccess.Write);
        await source.CopyToAsync(target, BufferSize, token).ConfigureAwait(false);
    }

    /// <summary>
    /// Posts the whole file and returns the answer's body.
    /// </summary>
    public async Task<string> UploadFileAsync(string url, string path, CancellationToken token)
    {
        using var client = CreateClient();
        using var file = new FileStream(path, FileMode.Open, FileAccess.Read);
        using var response = await client.PostAsync(url, new StreamContent(file, BufferSize), token).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Sends the file in parts of chunkSize bytes with the given method, each with its Content-Range; the service
    /// answers a part before the last with 308 (resume incomplete).
    /// </summary>
    public async Task UploadFileAsync(string url, string filePath, long chunkSize, string method, CancellationToken token)
    {
        using var client = CreateClient();
        using var file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        long length = file.Length;
        var buffer = new byte[Math.Min(chunkSize, Math.Max(length, 1))];
        long offset = 0;
        do
        {
            int read = await file.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, length - offset), token).ConfigureAwait(false);
            var content = new ByteArrayContent(buffer, 0, read);
            content.Headers.ContentRange = read > 0 ? new ContentRangeHeaderValue(offset, offset + read - 1, length) : new ContentRangeHeaderValue(length);
            using var request = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
            using var response = await client.SendAsync(request, token).ConfigureAwait(false);
            offset += read;
            if (!(offset < length && (int)response.StatusCode == 308))
            {
                response.EnsureSuccessStatusCode();
            }
        }
        while (offset < length);
    }

    private HttpClient CreateClient()
    {
        var client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent.GetAgent());
        return client;
    }
}

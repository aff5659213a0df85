/*
 * Interfaces for a user-agent supplier and for HTTP file transfer: download to a path, upload a
 * whole file and get a string back, or upload in chunks of a given size.
 */
using System.Threading;
using System.Threading.Tasks;
namespace OfficeSuite.BrivoVia.FileTransfer;

public interface IHttpRequestHeaderUserAgent
{
    public string GetAgent();
}

public interface IHttpFileTransfer
{
    public Task DownloadFileAsync(string url, string path, CancellationToken token);

    public Task<string> UploadFileAsync(string url, string path, CancellationToken token);

    public Task UploadFileAsync(string url, string filePath, long chunkSize, string method, CancellationToken token);
}

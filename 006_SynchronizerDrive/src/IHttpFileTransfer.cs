/*
 * Asynchronous, cancellable HTTP transfers between a URL and a file path; upload also returns a
 * string result.
 */
using Synchronizer.Drive.Exceptions;
using System.Threading;
using System.Threading.Tasks;

namespace Synchronizer.Drive
{
    public interface IHttpFileTransfer
    {
        Task DownloadFileAsync(string url, string path, CancellationToken token);
        Task<string> UploadFileAsync(string url, string path, CancellationToken token);
    }
}

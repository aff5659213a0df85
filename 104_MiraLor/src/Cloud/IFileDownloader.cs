/*
 * Downloader contract with two async DownloadFileAsync overloads, one taking a target file name
 * and one returning the bytes. Both take a cancellation token, and progress is published through
 * DownloadProgressChanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.EventArguments;

namespace MiraLor.Cloud
{
    public interface IFileDownloader
    {
        event EventHandler<ProgressChangedEventArgs> DownloadProgressChanged;
        Task    DownloadFileAsync(string url, string fileName, CancellationToken token);
        Task<byte[]> DownloadFileAsync(string url, CancellationToken token);
    }
}

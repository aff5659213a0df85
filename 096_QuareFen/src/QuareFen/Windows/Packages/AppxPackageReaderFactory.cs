/*
 * Creates package readers for file, HTTP and HTTPS URIs, choosing the stream type from the URI
 * scheme. The small and large variants differ only in the buffer size passed to the HTTP stream,
 * 64 KB versus 8 MB. File URIs open a local FileStream with a 4096-byte buffer whatever size was
 * requested. Setup failures other than InvalidOperationException are rethrown wrapped in one that
 * carries the URI.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace QuareFen.Windows.Packages;

public class AppxPackageReaderFactory : IAppxPackageReaderFactory
{
    private readonly ILogger logger;
    
    // Buffer size for small files, 64 Kb
    private int SmallFileBufferSize = 65536; 
    
    // Buffer size for large files, 8 Mb
    private int LargeFileBufferSize = 8388608;

    public System.Threading.Tasks.Task<IAppxPackageReader> CreateSmallFilePackageReaderAsync(Uri uri,
        CancellationToken cancellationToken)
    {
        return CreatePackageReaderAsync(uri, SmallFileBufferSize, cancellationToken);
    }

    public System.Threading.Tasks.Task<IAppxPackageReader> CreateLargeFilePackageReaderAsync(Uri uri,
        CancellationToken cancellationToken)
    {
        return CreatePackageReaderAsync(uri, LargeFileBufferSize, cancellationToken);
    }

    public AppxPackageReaderFactory(ILogger logger)
    {
        this.logger = logger;
    }

    private async System.Threading.Tasks.Task<IAppxPackageReader> CreatePackageReaderAsync(Uri uri, int bufferSize,
        CancellationToken cancellationToken)
    {
        if (uri.Scheme == Uri.UriSchemeFile)
        {
            return CreateFileReader(uri);
        }

        if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
        {
            return await CreateHttpReader(uri, bufferSize, cancellationToken).ConfigureAwait(false);
        }

        throw new InvalidOperationException(
            $"Invalid URI scheme: {uri.Scheme}. The URI must use either HTTP, HTTPS or File. Provided URI: {uri}");
    }

    private IAppxPackageReader CreateFileReader(Uri uri)
    {
        try
        {
            // LocalPath turns the file URI into a local path, and FileShare.Read lets other
            // readers open the same file while this stream is open.
            var fileStream = new FileStream(
                uri.LocalPath,
                FileMode.Open,
                FileAccess.Read,
                FileShare.Read,
                bufferSize: 4096,
                useAsync: true);

            return new AppxPackageReader(fileStream, logger);
        }
        catch (Exception e) when (e is not InvalidOperationException)
        {
            // The exception filter lets InvalidOperationException propagate unchanged and wraps
            // everything else, e.g. FileNotFoundException, so callers see
            // InvalidOperationException for these failures.
            throw CreateGenericInvalidOperationException(e, uri);
        }
    }

    private async System.Threading.Tasks.Task<IAppxPackageReader> CreateHttpReader(Uri uri, int bufferSize,
        CancellationToken cancellationToken)
    {
        try
        {
            // The buffer size chosen by the public small or large method reaches the HTTP stream
            // here; it is the only parameter that differs between the two.
            var httpStream = await QuareFen.IO.HttpStream.CreateAsync(
                uri,
                new MemoryStream(),
                useRangeDownloads: true,
                bufferSize: bufferSize,
                cookieContainerBytes: null,
                cancellationToken).ConfigureAwait(false);
            
            return new AppxPackageReader(httpStream, logger);
        }
        catch (Exception e) when (e is not InvalidOperationException)
        {
            throw CreateGenericInvalidOperationException(e, uri);
        }
    }

    private InvalidOperationException CreateGenericInvalidOperationException(Exception innerException, Uri uri)
    {
        return new InvalidOperationException($"Failed to create reader from URI: {uri}", innerException);
    }
}

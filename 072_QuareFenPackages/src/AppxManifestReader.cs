using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IO;

namespace QuareFen.Packages;

/// <summary>
/// Extracts AppxManifest.xml from an .msix or .msixbundle reached by file, HTTP or HTTPS URI, and
/// returns it as a MemoryStream positioned at 0.
/// </summary>
public class AppxManifestReader
{
    private const string appxManifestFileName = "AppxManifest.xml";
    private readonly ILogger logger;

    public AppxManifestReader(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Retrieves the stream of the AppxManifest.xml from an MSIX or msixbundle file.
    /// </summary>
    /// <remarks>This method can be used in conjunction with <see cref="AppxManifestParser.Parse(Stream)"/> to obtain a parsed <see cref="AppxManifest"/> object. </remarks>
    /// <exception cref="InvalidOperationException">Thrown when the AppxManifest.xml is not successfully extracted.</exception>
    public async Task<Stream> GetAppxManifestFromMsix(Uri uri, CancellationToken cancellationToken= default)
    {
        // Scheme comparison is exact, and Uri normalizes schemes to lowercase, so "FILE:" also
        // matches.
        if (uri.Scheme == Uri.UriSchemeFile)
        {
            return await GetAppxManifestFromMsixFromFileUriAsync(uri, cancellationToken).ConfigureAwait(false);
        }
        else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
        {
            return await GetAppxManifestFromMsixFromHttpUriAsync(uri, cancellationToken).ConfigureAwait(false);
        }
        else
        {
            throw new InvalidOperationException($"Invalid URI scheme: {uri.Scheme}. The URI must use either HTTP, HTTPS or File. Provided URI: {uri}");
        }
    }

    private async Task<Stream> GetAppxManifestFromMsixFromFileUriAsync(Uri uri, CancellationToken cancellationToken)
    {
        try
        {
            // The file stream is disposed on return, which is safe because the manifest has
            // already been copied into memory.
            using var fileStream = new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read, FileShare.Read, bufferSize: 4096, useAsync: true);
            return await GetAppxManifestStreamFromMsixOrBundleStreamAsync(fileStream, uri.LocalPath, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not InvalidOperationException)
        {
            throw CreateGenericInvalidOperationException(ex, uri);
        }
    }

    /// <summary>
    /// The file type is chosen by extension, not by content. A bundle's inner package must be named
    /// after the bundle, for example "App.msixbundle" must contain "App.msix" or "App.appx".
    /// </summary>
    private async Task<Stream> GetAppxManifestStreamFromMsixOrBundleStreamAsync(Stream stream, string filePath, CancellationToken cancellationToken)
    {
        string fileName = Path.GetFileNameWithoutExtension(filePath);
        string fileExtension = Path.GetExtension(filePath);

        if (fileExtension.Equals(".msix", StringComparison.OrdinalIgnoreCase))
        {
            return await GetAppxManifestStreamFromMsixStreamAsync(stream, cancellationToken).ConfigureAwait(false);
        }
        else if (fileExtension.Equals(".msixbundle", StringComparison.OrdinalIgnoreCase))
        {
            // The .msix entry is preferred over the legacy .appx entry when both exist.
            string mainPackageFile = fileName + ".msix";
            string legacyPackageFile = fileName + ".appx";

            try
            {
                // Disposing this archive would close the wrapped stream. It is not passed
                // leaveOpen, so the outer stream must not be reused afterwards.
                using var bundleArchive = new ZipArchive(stream, ZipArchiveMode.Read);

                // Check if the bundle file contains the main package of the bundle
                var packageFromBundle = bundleArchive.GetEntry(mainPackageFile) ?? bundleArchive.GetEntry(legacyPackageFile);
                if (packageFromBundle == null)
                {
                    throw new InvalidOperationException($"{mainPackageFile} or {legacyPackageFile} not found in the bundle.");
                }

                // Extract the bound information of the msixPackageStream by reading it
                using var msixPackageStream = packageFromBundle.Open();
                // The entry's offsets in the outer stream are used so that the nested package is
                // read in place. For a stored entry this avoids copying a possibly large package,
                // and over HTTP only the needed ranges are fetched.
                var (startInSuperStream, endInSuperStream) = ReadSubStreamBounds(msixPackageStream);

                // We don't necessarily want to extract the subStream because this file may be very big and the current method focuses on the AppxManifest.xml
                // So we don't pass the subStream as a stream but we create a new BoundStream instance which wraps the "stream" and does this for us.
                // i.e. the BoundStream class like FileStream or HttpStream wraps the stream keeping the file high-level operations on the bundle/wrapped stream like Dispose, BeginRead, EndRead and so on.
                using Stream boundStream = new BoundStream(stream, startInSuperStream, endInSuperStream, leaveOpen: true);
                return await GetAppxManifestStreamFromMsixStreamAsync(boundStream, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Every failure, including the not-found case above, is rewrapped with this
                // message, and the original is kept as the inner exception.
                throw new InvalidOperationException("Failed to read AppxManifest.xml from the bundle stream", ex);
            }
        }
        else
        {
            throw new InvalidOperationException($"Unsupported file type: {fileExtension}. Expected 'msix' or 'msixbundle'.");
        }
    }

    /// <summary>
    /// Reads only the SubReadStream bounds from the stream, ignoring the inner bound
    /// </summary>
    /// <returns>A <see cref="ValueTuple{long, long}"/> containing the start and end positions within the super stream.</returns>
    /// <remarks> Allows us to read a sub-stream of a specified length from a particular offset, as a stream, without extracting it. </remarks>
    private (long startInSuperStream, long endInSuperStream) ReadSubStreamBounds(Stream subStream)
    {
        Type subStreamt = subStream.GetType();

        // Use reflection to access the private fields of the SubReadStream instance
        FieldInfo? startField = subStreamt.GetField("_startInSuperStream",  BindingFlags.NonPublic | BindingFlags.Instance);
        FieldInfo? endField = subStreamt.GetField("_endInSuperStream", BindingFlags.NonPublic | BindingFlags.Instance);

        // The reflection based approach is fine, because these lines of code will be removed once we remove entire unzipping process which will be replaced with some specialized
        // package related services
        // however until then we need these lines of code, but moreover that, we absolutely need these lines of code because the centralized directory in the header of zip file
        // is absent (no knowledge wherever it is in the local header or actual central directory), at the end of the package (bundle soon to be releases
        // has nested bundles with elements directly stored, without any zip header record for extra zip archive declarations, as per my knowledge
        // no one indexes the central directory in the middle of the zip file that's why we need to do this).
        // Therefore since we still need this functionality we are fault resilient by thrown an exception with descriptive information
        // about the archive structure modification, which clarifies what we need to change when such a thing will ever happen in the future.
        if (startField == null || endField == null)
        {
            // This throws a plain Exception, but the catch in the bundle branch rewraps it as
            // InvalidOperationException.
            throw new Exception("The internal structure of the SubReadStream class has changed, and the expected fields are not present. This might be due to a change in the Microsoft internal implementation. Please review and update this code to align with the new internal details. Using reflection to access private fields is inherently fragile and should be used with caution.");
        }

        long startValue = (long)startField.GetValue(subStream)!;
        long endValue = (long)endField.GetValue(subStream)!;

        return (startValue, endValue);
    }

    private async Task<Stream> GetAppxManifestFromMsixFromHttpUriAsync(Uri uri, CancellationToken cancellationToken)
    {
        try
        {
            // HttpStream reads the remote file by range, so the zip reader can seek without
            // downloading the whole package.
            using var httpStream = await HttpStream.CreateAsync(uri, cancellationToken).ConfigureAwait(false);
            // The handler is attached for debug logging of each range and lives only as long as
            // this stream.
            httpStream.RangeDownloaded += HttpStream_RangeDownloaded;
            return await GetAppxManifestStreamFromMsixOrBundleStreamAsync(httpStream, uri.LocalPath, cancellationToken).ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is not InvalidOperationException)
        {
            throw CreateGenericInvalidOperationException(ex, uri);
        }
    }

    private InvalidOperationException CreateGenericInvalidOperationException(Exception innerException, Uri uri)
    {
        // The message says "file URI" even for HTTP sources.
        return new InvalidOperationException($"Failed to read {appxManifestFileName} from file URI: {uri}", innerException);
    }

    private async Task<Stream> GetAppxManifestStreamFromMsixStreamAsync(Stream msixStream, CancellationToken cancellationToken)
    {
        try
        {
            using var archive = new ZipArchive(msixStream, ZipArchiveMode.Read);
            var appxManifestEntry = archive.GetEntry(appxManifestFileName);

            if (appxManifestEntry == null)
            {
                throw new InvalidOperationException("AppxManifest.xml not found in the archive");
            }

            using var appxManifestStream = appxManifestEntry.Open();
            // The manifest is copied into memory because the archive and source stream are
            // disposed when this method returns.
            var appxManifestResultStream = new MemoryStream();
            appxManifestResultStream.Position = 0;  // Ensure we're at the start before copying
            // Cancellation during the copy surfaces as an InvalidOperationException whose inner
            // exception is OperationCanceledException.
            await appxManifestStream.CopyToAsync(appxManifestResultStream, cancellationToken).ConfigureAwait(false);
            appxManifestResultStream.Position = 0;  // Reset position to start
            return appxManifestResultStream;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("Failed to read AppxManifest.xml from MSIX stream", ex);
        }
    }

    private void HttpStream_RangeDownloaded(object? sender, RangeDownloadedEventArgs e)
    {
        logger.LogDebug($"{nameof(AppxManifestReader)}: Bytes Range Downloaded. Offset:{e.Offset}, Length:{e.Length}");
    }
}

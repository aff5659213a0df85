/*
 * Reads entries from a zip-based package held in a stream and can open a package nested inside a
 * bundle as a new reader over a byte range of the same stream. Each ReadFile call builds a fresh
 * ZipArchive over the shared stream with leaveOpen, so the stream outlives the archive.
 * ReadPackage locates the nested .msix or .appx entry, reads its start and end offsets in the
 * outer stream, and wraps that range in a BoundStream for a child reader. When the stream is an
 * HttpStream, each downloaded range is logged until disposal.
 */
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace QuareFen.Windows.Packages;

public class AppxPackageReader : IAppxPackageReader, IDisposable
{
    private readonly ILogger logger;
    /// <summary>
    /// Owned by this reader; Dispose(true) disposes it and sets it to null.
    /// </summary>
    private Stream? stream;
    private bool disposed;

    public AppxPackageReader(Stream stream, ILogger logger)
    {
        this.stream = stream;
        this.logger = logger;
        if (stream is QuareFen.IO.HttpStream httpStream)
        {
            httpStream.RangeDownloaded += HttpStream_RangeDownloaded;
        }
    }

    /// <summary>
    /// On success the ZipArchive goes to the returned ArchiveEntryHandle together with the entry.
    /// On any failure, including the not-found case, which is caught and wrapped too, the archive
    /// is disposed here and an InvalidOperationException naming filePath is thrown.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types",
        Justification = "Any error should be caught and re-thrown as InvalidOperationException.")]
    public ArchiveEntryHandle ReadFile(string filePath)
    {
        EnsureNotDisposed();
        ZipArchive? archive = null;
        try
        {
            archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
            var entry = archive.GetEntry(filePath);

            if (entry == null)
            {
                throw new InvalidOperationException($"{filePath} not found in the package.");
            }

            return new ArchiveEntryHandle(archive, entry);
        }
        catch (Exception e)
        {
            archive?.Dispose();
            throw new InvalidOperationException($"Failed to read {filePath} from the package stream", e);
        }
    }

    /// <summary>
    /// Derives both candidate entry names from filePath, e.g. 'Main.appx' gives 'Main.msix' and
    /// 'Main.appx', and prefers the .msix entry; the temporary archive and entry stream are
    /// disposed on return, leaving the child reader to own only the BoundStream.
    /// </summary>
    [SuppressMessage("Design", "CA1031:Do not catch general exception types",
        Justification = "Any error should be caught and re-thrown as InvalidOperationException.")]
    public IAppxPackageReader ReadPackage(string filePath, CancellationToken cancellationToken)
    {
        var msixFilePath = Path.ChangeExtension(filePath, ".msix");
        var appxFilePath = Path.ChangeExtension(filePath, ".appx");
        try
        {
            /*
                Chunk4: Sub-section of HttpStream bounded by the offset and length
                of an entry within an AppX List of nested Archives. 
                handling package structure in the given AppX Bundle case:
                BundleAppx (Archive Stream)
                   - AppxArchive1 Entry (within BundleAppx Archive)
                   - AppxArchive2 Entry (within BundleAppx Archive)
                      - AppxManifest.xml Entry (within AppxArchive2)
            */
            using var archive = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true);
            var entry = archive.GetEntry(msixFilePath) ?? archive.GetEntry(appxFilePath);
            if (entry == null)
            {
                throw new InvalidOperationException($"{msixFilePath} or {appxFilePath} not found in the bundle.");
            }

            using var entryReadStream = entry.Open();
            var (bundleStreamBoundWithinBundleAppx, bundleStreamBoundMaxWithinBundleAppx) =
                ReadSubStreamBounds(entryReadStream);
            // Only the offsets come from the opened entry stream, so the child reader reads the
            // nested package's raw bytes directly from the outer stream rather than through the
            // entry stream.
            var boundStream = new QuareFen.IO.BoundStream(stream, bundleStreamBoundWithinBundleAppx,
                bundleStreamBoundMaxWithinBundleAppx, leaveOpen: true);

            // Create a new AppxPackageReader by wrapping the BoundStream (Chunk3)
            // which represents the inner ZipArchive (Chunk4) (i.e. AppxArchive2 Entry (within BundleAppx Archive)).
            var appxArchiveWithinBundleAppxReader = new AppxPackageReader(boundStream, logger);
            return appxArchiveWithinBundleAppxReader;
        }
        catch (Exception e)
        {
            throw new InvalidOperationException($"Failed to read {filePath} from the bundle stream", e);
        }
    }

    // Extract the startInSuperStream and endInSuperStream fields via reflection.
    // (Chunk4) bound of a stream within another stream 
    private (long start, long end) ReadSubStreamBounds(Stream subStream)
    {
        // Reads the non-public start and end fields from the runtime type of the entry stream; if
        // either field is absent an Exception is thrown, which ReadPackage wraps in
        // InvalidOperationException.
        Type t = subStream.GetType();

        // Grab the non-public instance fields by name.
        var startFi = t.GetField("_startInSuperStream", System.Reflection.BindingFlags.Instance |
                                                        System.Reflection.BindingFlags.NonPublic);
        var endFi = t.GetField("_endInSuperStream", System.Reflection.BindingFlags.Instance |
                                                    System.Reflection.BindingFlags.NonPublic);

        if (startFi == null || endFi == null)
        {
            throw new Exception(
                "The internal structure of the SubReadStream class has changed, and the expected fields are not present. This might be due to a change in the Microsoft internal implementation. Please review and update this code to align with the new internal details. Using reflection to access private fields is inherently fragile and should be used with caution.");
        }

        var start = (long)startFi.GetValue(subStream);
        var end = (long)endFi.GetValue(subStream);
        return (start, end);
    }

    private void EnsureNotDisposed()
    {
        if (disposed)
        {
            throw new ObjectDisposedException(nameof(AppxPackageReader));
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        // A call from the finalizer only sets the disposed flag and leaves the stream alone.
        if (disposing)
        {
            // Unsubscribing first detaches the handler, and the reference to this reader it holds,
            // from the HttpStream before that stream is disposed.
            if (stream is QuareFen.IO.HttpStream _httpStream)
            {
                _httpStream.RangeDownloaded -= HttpStream_RangeDownloaded;
            }

            stream?.Dispose();
            stream = null;
        }

        disposed = true;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~AppxPackageReader()
    {
        Dispose(false);
    }

    private void HttpStream_RangeDownloaded(object sender, QuareFen.IO.RangeDownloadedEventArgs e)
    {
        logger.LogDebug($"{nameof(AppxPackageReader)}: Bytes Range Downloaded. Offset:{e.Offset}, Length:{e.Length}");
    }
}

/*
 * Extracts one resource package from an app bundle at a URI into a fresh temporary directory and
 * returns its id and file path. It reads the bundle manifest with a small-buffer reader from the
 * factory and picks the manifest entry whose ResourceId matches. It then opens the bundle again
 * with a large-buffer reader and copies that nested entry to disk in 81920-byte chunks. Progress
 * goes to the caller as fixed steps 0, 3, 7 and 10, then 10 to 100 during the copy, and the first
 * reader is disposed before the second is created.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using NativeWrappers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace QuareFen.Windows.Packages;

public class AppInstallerResourcePackagesProvider : IAppInstallerResourcePackagesProvider
{
    private readonly ILogger logger;
    private readonly ITelemetry telemetry;
    private readonly IAppxPackageReaderFactory appxPackageReaderFactory;
    private readonly IAppxBundleManifestReader appxBundleManifestReader;

    public AppInstallerResourcePackagesProvider(ILogger logger, ITelemetry telemetry,
        IAppxPackageReaderFactory appxPackageReaderFactory, IAppxBundleManifestReader appxBundleManifestReader)
    {
        this.logger = logger;
        this.telemetry = telemetry;
        this.appxPackageReaderFactory = appxPackageReaderFactory;
        this.appxBundleManifestReader = appxBundleManifestReader;
    }

    /// <summary>
    /// Throws InvalidOperationException when no manifest entry has the requested resourceId or when
    /// the entry's FileName would resolve outside the temp directory; nothing here deletes the
    /// extracted file once the readers are disposed.
    /// </summary>
    public async Task<ResourcePackage> GetResourcePackageAsync(Uri packageUri, string resourceId,
        Action<string, uint> progressCallback, CancellationToken cancellationToken)
    {
        logger.LogDebug(
            $"DependencyPackages: Starting to retrieve dependency packages from BundleAppxManifest for the main package at URI '{packageUri}'.");
        ResourcePackage resourcePackage = null;
        progressCallback.Invoke("Opening bundle", 0);

        // Read the small bundle manifest first with a small-buffer reader,
        // which is disposed before the large resource package is opened.
        var manifestHasBeenRead = new List<ResourcePackageInfo>();
        using (var bundleManifestReader =
               await appxPackageReaderFactory.CreateSmallFilePackageReaderAsync(packageUri, cancellationToken))
        {
            progressCallback.Invoke("Reading bundle manifest", 3);
            manifestHasBeenRead = await appxBundleManifestReader.ReadAsync(bundleManifestReader, cancellationToken);
        }

        using (var resourceReader =
               await appxPackageReaderFactory.CreateLargeFilePackageReaderAsync(packageUri, cancellationToken))
        {
            progressCallback.Invoke("Locating resource package", 7);
            var tempDirectoryPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(tempDirectoryPath);
            // Find the resource package and open the archive entry.
            var packageInfo = manifestHasBeenRead.FirstOrDefault(x => x.ResourceId == resourceId);
            // FirstOrDefault uses exact, case-sensitive ==, and if the manifest lists the same
            // ResourceId twice the first entry wins.
            if (packageInfo == null)
            {
                throw new InvalidOperationException(
                    $"Failed to find Resource Package with Id = {resourceId} at Uri {packageUri}");
            }

            using (var archiveEntry = resourceReader.ReadFile(packageInfo.FileName))
            {
                progressCallback.Invoke("Downloading resource package", 10);
                // A full path with exactly one trailing separator makes the prefix test exact;
                // without it, a sibling directory such as temp\abc-other would also start with
                // temp\abc.
                var tempDirectoryFullPath =
                    Path.GetFullPath(tempDirectoryPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var resourcePackageAbsoluteFilePath =
                    Path.GetFullPath(Path.Combine(tempDirectoryFullPath, packageInfo.FileName));
                // A FileName with .. segments or a rooted path resolves elsewhere after
                // GetFullPath, e.g. '..\x.appx' lands in the parent of the temp directory and is
                // rejected before any file is created.
                if (!resourcePackageAbsoluteFilePath.StartsWith(tempDirectoryFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException(
                        $"Resource Package file name '{packageInfo.FileName}' resolves outside of the target directory.");
                }
                // Copy the archive entry stream to a temp file with progress reporting.
                // progressCallback maps 0-100% copy progress to overall bundle progress 10-100%.
                using (var fs = new FileStream(resourcePackageAbsoluteFilePath, FileMode.Create, FileAccess.Write,
                           FileShare.None, 81920, true))
                {
                    // The lambda maps copy percent x to 10 + 90*x/100 and the cast truncates: 50
                    // gives 55, 100 gives 100, and 33.3 gives 39.
                    await CopyToAsyncWithProgress(
                            archiveEntry.Content,
                            archiveEntry.Length,
                            fs,
                            x => progressCallback.Invoke("Downloading Package", (uint)(10 + (90.0 * x / 100))),
                            cancellationToken)
                        .ConfigureAwait(false);
                    await fs.FlushAsync(cancellationToken).ConfigureAwait(false);
                }

                resourcePackage = new ResourcePackage(packageInfo.ResourceId, resourcePackageAbsoluteFilePath);
            }
        }

        return resourcePackage;
    }

    /// <summary>
    /// Reads until ReadAsync returns 0 and reports the cumulative percentage after every write;
    /// length only serves as the denominator, so a wrong length affects the reported progress, not
    /// the bytes copied.
    /// </summary>
    private async Task CopyToAsyncWithProgress(
        Stream source,
        long length,
        Stream destination,
        Action<double> progressCallback,
        CancellationToken ct)
    {
        var buffer = new byte[81920];
        long total = length;
        long copied = 0;

        while (true)
        {
            /* 
             * read file content into the memory buffer
             * read size - buffer.Length, increasing buffer size will reduce the number of loop iterations. 
             */
            var read = await source.ReadAsync(buffer, 0, buffer.Length, ct);
            if (read <= 0)
            {
                break;
            }

            /* write from memory buffer to the target stream. */
            await destination.WriteAsync(buffer, 0, read, ct);
            copied += read;

            /* calculate and report the progress */
            var percent = total > 0 ? copied * 100.0 / total : 0;
            // With length 163840 the first full chunk reports 81920*100.0/163840 = 50.0; a
            // non-positive length reports 0 every time instead of dividing by zero.
            progressCallback(percent);
        }
    }
}

/*
 * Provides one process-wide handle to the publisher cache folder named QuareFen, resolved once
 * through a thread-safe Lazy. A failed resolution doesn't throw when the instance is created.
 * Instead the exception is stored, and every read of Path rethrows it wrapped in
 * FileNotFoundException, so resolution is not retried. Warm starts the resolution on a thread-pool
 * thread so that a later Instance read need not wait.
 */
using System.IO;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows.WinRT;

public class PublisherStorageFolder : IStorageFolder
{
    private readonly Exception? exception;

    private string? cachedPath;

    private PublisherStorageFolder(string? folderPath, Exception? exception)
    {
        this.cachedPath = folderPath;
        this.exception = exception;
    }

    public string Path
    {
        get
        {
            if (this.exception is not null)
            {
                throw new FileNotFoundException(
                    "Failed to initialize PublisherStorageFolder", 
                    this.exception);
            }

            // Reached when resolution succeeded but the folder reported a null path.
            if (this.cachedPath is null)
            {
                throw new FileNotFoundException(
                    "PublisherStorageFolder path is unavailable.", 
                    this.exception);
            }
            
            return this.cachedPath;
        }
    }

    private static readonly Lazy<PublisherStorageFolder> instance = new (() =>
    {
        try
        {
            var folder = EldaNixData.Current.GetPublisherCacheFolder("QuareFen");
            return new PublisherStorageFolder(folder.Path, null);
        }
        catch (Exception e)
        {
            return new PublisherStorageFolder(null, e);
        }
    }, LazyThreadSafetyMode.ExecutionAndPublication);

    public static PublisherStorageFolder Instance
    {
        get => instance.Value;
    }

    public static void Warm()
    {
        ThreadPool.QueueUserWorkItem(_ => { _ = instance.Value; });
    }
}

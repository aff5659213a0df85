using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GarnoVia.Fetch;

/// <summary>
/// How a start treats a configuration that was checked not long ago.
/// </summary>
public enum SyncMode
{
    /// <summary>
    /// The server is asked only once the recheck time has passed since the last check.
    /// </summary>
    UpdateOnlyIfExpired,
}

/// <summary>
/// Keeps the tag manager file up to date: every few minutes it looks whether the recheck time of the configuration has
/// passed since the last check and, if so, has the downloader fetch a newer container than the one in the file. A check
/// is stored as done only when the download ran through; a failed one is tried again at the next look.
/// </summary>
public sealed class TagManagerFilePeriodicDownloader : IDisposable
{
    /// <summary>
    /// How often the recheck time is looked at; a shorter recheck time is looked at as often as it is.
    /// </summary>
    private static readonly TimeSpan LookPeriod = TimeSpan.FromMinutes(10);

    private readonly DownloaderConfiguration config;
    private readonly ITagManagerFileDownloader downloader;
    private readonly ITagManagerLoader loader;
    private readonly ITagManagerSettingsStorage settingsStorage;
    private readonly ITagManagerLogger logger;
    private readonly CancellationTokenSource disposal = new();
    private Timer? timer;
    private int checking;

    public TagManagerFilePeriodicDownloader(DownloaderConfiguration config, ITagManagerFileDownloader downloader, ITagManagerLoader loader,
        ITagManagerSettingsStorage settingsStorage, ITagManagerLogger logger)
    {
        this.config = config;
        this.downloader = downloader;
        this.loader = loader;
        this.settingsStorage = settingsStorage;
        this.logger = logger;
    }

    private TimeSpan RecheckTime => TimeSpan.FromMinutes(config.RecheckTimeInMinutes);

    /// <summary>
    /// The first look is at once, the next ones every look period.
    /// </summary>
    public void Start(SyncMode mode)
    {
        TimeSpan period = RecheckTime > TimeSpan.Zero && RecheckTime < LookPeriod ? RecheckTime : LookPeriod;
        timer = new Timer(_ => _ = CheckIfExpiredAsync(), null, TimeSpan.Zero, period);
    }

    public void Dispose()
    {
        timer?.Dispose();
        disposal.Cancel();
    }

    private async Task CheckIfExpiredAsync()
    {
        if (DateTime.UtcNow - settingsStorage.GetLastCheckTime() < RecheckTime ||
            Interlocked.Exchange(ref checking, 1) == 1)
        {
            return;
        }

        try
        {
            await downloader.Download(GetCurrentContainerVersion(), disposal.Token);
            settingsStorage.SetLastCheckTime();
        }
        catch (Exception e) when (!disposal.IsCancellationRequested)
        {
            logger.LogError("Tag manager download failed.", e);
        }
        catch (Exception)
        {
            // Disposed while downloading.
        }
        finally
        {
            Volatile.Write(ref checking, 0);
        }
    }

    /// <summary>
    /// The version of the container in the file; with no readable file, -1, so that any container of the server is
    /// newer.
    /// </summary>
    private long GetCurrentContainerVersion()
    {
        string jsonFile = config.JsonFileName;

        if (!File.Exists(jsonFile))
        {
            return -1;
        }

        try
        {
            return loader.Load(jsonFile).ContainerVersionId;
        }
        catch (Exception e)
        {
            logger.LogInfo("The tag manager file can't be read; the server's container is taken.", e);
            return -1;
        }
    }
}

/*
 * Periodically downloads tag manager configuration while the app runs. Start performs one sync
 * check, then arms a one-shot System.Timers.Timer. Each tick is moved onto a MainThreadDispatcher,
 * runs SyncIfNeeded, and re-arms the timer while the synchronizer is still started. ShouldSync
 * decides whether to sync by comparing the version and last-sync time in
 * ITagManagerSynchronizationInfo against the API version and syncIntervalMs; subclasses implement
 * SyncAsync. Stop and Dispose clear the started flag and stop the timer.
 */
namespace MiraLor.TagManager;

using System;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;
using OfficeSuite.TagManager;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Telemetry;
using MiraLor.Utils;

/// <summary>
/// Represents the base class to download and persist tag manager configuration in memory until the app is restarted.
/// </summary>
public abstract class TagManagerSynchronizerBase : ITagManagerSynchronizer, IDisposable
{
    protected const string StartDateFormat = "yyyyMMdd";
    protected readonly ITagManagerSynchronizationInfo tagManagerSynchronizationInfo;
    protected readonly TagManagerApi tagManager;

    private readonly QuarefenRegistries registries;
    private readonly double syncIntervalMs;
    /// <summary>
    /// Check period, capped at syncIntervalMs in the constructor: a 5-minute sync interval gives
    /// checks every 5 minutes, a 60-minute one gives checks every 10.
    /// </summary>
    private readonly double timerIntervalMs = TimeSpan.FromMinutes(10).TotalMilliseconds;

    private IDispatcher dispatcher;
    private Timer syncTimer;
    private bool isStarted;
    private bool disposed;

    public TagManagerSynchronizerBase(double syncIntervalMs, ITagManagerSynchronizationInfo tagManagerSynchronizationInfo)
    {
        this.tagManagerSynchronizationInfo = tagManagerSynchronizationInfo ?? throw new ArgumentNullException("TagManagerSynchronizationInfo");

        registries = new QuarefenRegistries();
        tagManager = new TagManagerApi(AppConfiguration.TagManagerUrl);
        dispatcher = new MainThreadDispatcher();
        this.syncIntervalMs = syncIntervalMs;

        if (timerIntervalMs > this.syncIntervalMs)
        {
            timerIntervalMs = this.syncIntervalMs;
        }
    }

    /// <summary>
    /// A second call while started returns at once. An exception from the initial sync reaches the
    /// caller and resets isStarted, so Start can be called again.
    /// </summary>
    public async Task Start()
    {
        if (!isStarted)
        {
            isStarted = true;
            try
            {
                await InitialSync();
            }
            catch
            {
                isStarted = false;
                throw;
            }
            // The first check runs only after the initial sync has been awaited, so the two cannot
            // overlap. A Stop during the initial sync leaves no timer started.
            if (isStarted)
            {
                StartTimer(timerIntervalMs);
            }
        }
    }

    public void Stop()
    {
        StopCore();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected abstract Task SyncAsync();

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            StopCore();
            syncTimer?.Dispose();
        }

        disposed = true;
    }

    /// <summary>
    /// Returns what getConfiguration returns. A WebException is rethrown unlogged; any other
    /// exception is sent to telemetry and logged with the type name, then rethrown, so callers see
    /// every failure.
    /// </summary>
    protected async Task<T> GetConfigurationOrNull<T>(Func<Task<T>> getConfiguration)
        where T : class
    {
        try
        {
            return await getConfiguration();
        }
        catch (WebException)
        {
            throw;
        }
        catch (Exception ex)
        {
            MsTelemetry.Instance.SendException("TagManagerSync", ex);
            Log.WriteError(nameof(TagManagerSynchronizerBase), "Failed to download configuration of type: {0}: {1}", typeof(T), ex);

            throw;
        }
    }

    protected virtual bool ShouldSync()
    {
        // A newer API version forces a sync regardless of how long ago the last one was.
        if (tagManagerSynchronizationInfo.TagManagerVersion < tagManager.GetVersion())
        {
            return true;
        }

        // Example: a syncIntervalMs of 3,600,000 with the last sync 59 minutes ago gives false; at
        // 60 minutes it gives true.
        return (DateTime.UtcNow - tagManagerSynchronizationInfo.LastSynchronizationUtc).TotalMilliseconds >= syncIntervalMs;
    }

    protected string GetStartDate()
    {
        return registries.GetStartDateOrNow();
    }

    protected virtual async Task SyncIfNeeded()
    {
        if (ShouldSync())
        {
            await SyncAsync();
        }
    }

    private void StopCore()
    {
        // Clearing the flag also stops an already queued tick from re-arming the timer.
        isStarted = false;
        syncTimer?.Stop();
    }

    private void StartTimer(double firstInterval)
    {
        if (syncTimer == null)
        {
            syncTimer = new Timer();
            syncTimer.Elapsed += SyncTimerElapsed;
        }

        // One-shot mode: the next tick is armed only after the sync finishes, so periodic syncs
        // never overlap.
        syncTimer.AutoReset = false;
        syncTimer.Interval = firstInterval;
        syncTimer.Start();
    }

    private void SyncTimerElapsed(object sender, ElapsedEventArgs e)
    {
        // Elapsed fires on a thread-pool thread; the sync runs on the dispatcher, and its errors
        // are logged here rather than escaping the timer.
        dispatcher.InvokeAsync(async () =>
        {
            try
            {
                await SyncIfNeeded();
            }
            catch (Exception ex)
            {
                Log.WriteError(nameof(TagManagerSynchronizerBase), "Periodic synchronization failed: {0}", ex);
            }

            // Re-armed even when no sync was needed, keeping the periodic check alive. It is not
            // restarted after Stop or Dispose if a tick was already queued.
            if (!isStarted || disposed)
            {
                return;
            }

            syncTimer.Interval = timerIntervalMs;
            syncTimer.Start();
        });
    }

    /// <summary>
    /// Not virtual, so overriding SyncIfNeeded does not change the initial sync, though an
    /// overridden ShouldSync still applies.
    /// </summary>
    private async Task InitialSync()
    {
        if (ShouldSync())
        {
            await SyncAsync();
        }
    }
}

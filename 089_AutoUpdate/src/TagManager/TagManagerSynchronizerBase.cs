/*
 * Runs a recurring synchronization whose actual work subclasses supply through SyncVariablesAsync.
 * Start performs one sync and then creates an auto-resetting timer. Each tick syncs only if the
 * shared synchronization info shows that syncIntervalMs has passed since the last sync. Stop and
 * StartTimer share a lock and the stopped flag, so no timer is created after Stop. Subclasses can
 * also fetch a URL configuration, which comes back as null on failure.
 */
using MiraLor.AppMode;
using MiraLor.TagManager;
using MiraLor;
using OfficeSuite.TagManager.URLs;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace AutoUpdate.TagManager
{
	public abstract class TagManagerSynchronizerBase
	{
		private readonly double timerIntervalMs = TimeSpan.FromMinutes(10d).TotalMilliseconds;

		private readonly double syncIntervalMs;

		private Timer syncTimer;

		private readonly object timerLock = new object();

		private bool stopped;

		protected readonly ApplicationMode applicationMode;

		protected readonly ITagManagerSynchronizationInfo tagManagerSynchronizationInfo;

		public TagManagerSynchronizerBase(double syncIntervalMs, ApplicationMode applicationMode, ITagManagerSynchronizationInfo tagManagerSynchronizationInfo)
		{
			// The cast makes this a plain reference check that bypasses any overloaded == on
			// ApplicationMode.
			if ((object)applicationMode == null)
			{
				throw new ArgumentNullException("applicationMode");
			}
			this.tagManagerSynchronizationInfo = tagManagerSynchronizationInfo;
			this.applicationMode = applicationMode;
			this.syncIntervalMs = syncIntervalMs;
			// A 5-minute sync interval makes the timer tick every 5 minutes instead of 10, so
			// syncs are never checked less often than they are due.
			if (timerIntervalMs > this.syncIntervalMs)
			{
				timerIntervalMs = this.syncIntervalMs;
			}
		}

		public void Start()
		{
			// The continuation runs whether the first sync succeeds or faults, so the timer starts
			// either way, unless Stop was called before the sync finished.
			stopped = false;
			SyncVariablesAsync().ContinueWith(delegate
			{
				StartTimer(timerIntervalMs);
			});
		}

		public void Stop()
		{
			lock (timerLock)
			{
				// The flag is set under the lock, so a StartTimer continuation that runs
				// afterwards sees it and creates no timer.
				stopped = true;
				syncTimer?.Stop();
				syncTimer?.Dispose();
			}
		}

		private void StartTimer(double syncIntervalMs)
		{
			lock (timerLock)
			{
				if (stopped)
				{
					return;
				}
				syncTimer = new Timer(syncIntervalMs)
				{
					AutoReset = true
				};
				syncTimer.Elapsed += SyncTimer_Elapsed;
				syncTimer.Start();
			}
		}

		private void SyncTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			if (ShouldSync())
			{
				SyncVariablesAsync();
			}
		}

		protected abstract Task SyncVariablesAsync();

		private bool ShouldSync()
		{
			// With a one-hour interval and 10-minute ticks, a tick 40 minutes after the last
			// recorded sync is skipped, and the first tick at 60 minutes or later syncs.
			return (DateTime.UtcNow - tagManagerSynchronizationInfo.LastSynchronizationUtc).TotalMilliseconds >= syncIntervalMs;
		}

		protected async Task<URLsConfiguration> GetURLsConfigurationOrNull()
		{
			try
			{
				return await new URLsConfigurationDownloader(AppConfiguration.TagManagerUrl).DownloadAsync();
			}
			catch (Exception ex)
			{
				QuareFen.Logging.Log.WriteError("TagManagerSynchronizerBase", "Failed to download Pdf Extra URLs configuration: {0}", ex.ToString());
				// Callers get null rather than an exception, and the error is logged first.
				return null;
			}
		}
	}
}

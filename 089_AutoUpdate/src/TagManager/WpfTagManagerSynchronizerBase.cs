/*
 * Keeps a base-class sync running on a schedule. Start runs one SyncVariablesAsync, and when that
 * task ends, whether or not it faulted, starts a repeating timer. Each tick syncs only if
 * ShouldSync allows, so the timer is a polling rate capped at ten minutes. timerLock guards the
 * timer and the stopped flag, which Stop and the continuation share.
 */
using System;

namespace AutoUpdate.TagManager
{
    public abstract class WpfTagManagerSynchronizerBase : MiraLor.TagManager.TagManagerSynchronizerBase
    {
        private readonly double syncIntervalMs;
        private readonly double timerIntervalMs = TimeSpan.FromMinutes(10).TotalMilliseconds;
        private System.Timers.Timer syncTimer;
        private readonly object timerLock = new object();
        private bool stopped;

        public WpfTagManagerSynchronizerBase(double syncIntervalMs, MiraLor.TagManager.ITagManagerSynchronizationInfo tagManagerSynchronizationInfo) : base(tagManagerSynchronizationInfo)
        {
            this.syncIntervalMs = syncIntervalMs;
            // The cap only ever lowers the interval: syncIntervalMs 60000 gives a one-minute tick,
            // while 3600000 keeps the ten-minute tick.
            if (timerIntervalMs > this.syncIntervalMs)
            {
                timerIntervalMs = this.syncIntervalMs;
            }
        }

        public void Start()
        {
            lock (timerLock)
            {
                stopped = false;
            }
            // The continuation is not awaited, so Start returns before the first sync finishes.
            SyncVariablesAsync()
                .ContinueWith(task => StartTimer(timerIntervalMs));
        }

        public void Stop()
        {
            // Stop called before the first sync completes finds no timer; the stopped flag keeps
            // StartTimer from creating one afterwards.
            lock (timerLock)
            {
                stopped = true;
                syncTimer?.Stop();
                syncTimer?.Dispose();
                syncTimer = null;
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
                // Dropping any earlier timer keeps repeated Start calls from leaving two timers
                // firing.
                syncTimer?.Stop();
                syncTimer?.Dispose();
                syncTimer = new System.Timers.Timer(syncIntervalMs)
                {
                    AutoReset = true,
                };
                syncTimer.Elapsed += SyncTimer_Elapsed;
                syncTimer.Start();
            }
        }

        private void SyncTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (ShouldSync())
            {
                SyncVariablesAsync();
            }
        }
    }
}

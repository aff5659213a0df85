/*
 * Runs a synchronization on a one-shot 60-second timer that is restarted after each poll, so polls
 * are spaced a minute after the previous one finishes rather than at a fixed rate. StartAsync
 * creates the operations tracker and starts the timer, and every timer poll and
 * PollImmediatelyAsync call runs through that tracker. StopAsync disables the timer and detaches
 * the tracker under the lock, so later ticks and manual polls do nothing. It then cancels and
 * awaits the tracked work.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Accounts;

namespace OfficeSuite.Organizer.Core.Services
{
    public class PollingService : IPollingService, IDisposable
    {
        private const int PollingIntervalMilliseconds = 60000;

        private readonly ISynchronizator synchronizator;
        private readonly ILogger logger;
        /// <summary>
        /// AutoReset false makes each Start produce at most one Elapsed event, so the next poll is
        /// scheduled only by an explicit Start.
        /// </summary>
        private readonly System.Timers.Timer syncTimer = new() { Enabled = false, AutoReset = false, Interval = PollingIntervalMilliseconds };
        /// <summary>
        /// Guards asyncOperationsTracker, which Timer_Elapsed, PollImmediatelyAsync, StartAsync and
        /// StopAsync read or swap from different threads.
        /// </summary>
        private object syncLock = new object();
        private AsyncOperationsTracker? asyncOperationsTracker;
        private bool disposed;

        public PollingService(ISynchronizator synchronizator, ILogger logger)
        {
            this.synchronizator = synchronizator;
            this.logger = logger;
            syncTimer.Elapsed += Timer_Elapsed;
        }

        private void Timer_Elapsed(object? sender, EventArgs e)
        {
            lock (syncLock)
            {
                // A null tracker means the service is stopped or not yet started, so the tick is
                // ignored.
                if (asyncOperationsTracker != null)
                {
                    asyncOperationsTracker.TrackAsync(OnTimerElapsedAsync, default, nameof(Timer_Elapsed)).Forget(logger);
                }
            }
        }

        private async Task OnTimerElapsedAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Stopping before the poll and starting after it means the 60-second wait is
                // counted from the end of each poll.
                syncTimer.Stop();

                await PollAsync(cancellationToken);

                syncTimer.Start();
            }
            catch (Exception ex)
            {
                // if cancellation requested, no need to restart the timer
                if (cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        syncTimer.Enabled = false;
                    }
                    finally
                    {
                        logger.LogInfo("Cancellation requested. Stopping PollingService.");
                    }
                    return;
                }

                logger.LogInfo($"Polling failed: {ex}");
                syncTimer.Start();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    syncTimer.Dispose();
                }

                this.disposed = true;
            }
        }

        private async Task PollAsync(CancellationToken cancellationToken)
        {
            // Fails fast when stopping has already begun, before any synchronization starts.
            cancellationToken.ThrowIfCancellationRequested();
            await synchronizator.SynchronizeAsync(cancellationToken);
        }

        public Task PollImmediatelyAsync(CancellationToken cancellationToken)
        {
            lock (syncLock)
            {
                Task task = Task.CompletedTask;
                if (asyncOperationsTracker != null)
                {
                    // Without a tracker, i.e. before StartAsync or after StopAsync, the returned
                    // task is already complete and no poll runs.
                    task = asyncOperationsTracker.TrackAsync(PollImmediatelyInternalAsync, default, nameof(PollImmediatelyAsync));
                }
                return task;
            }
        }

        private async Task PollImmediatelyInternalAsync(CancellationToken cancellationToken)
        {
            // temporarily stop polling. Last poll does not cause any race conditions in case of manual sync
            syncTimer.Stop();
            try
            {
                await PollAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // do nothing
            }
            finally
            {
                // Restarts the timer even when the poll failed; errors other than cancellation
                // still reach the caller's task.
                syncTimer.Start();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            lock (syncLock)
            {
                asyncOperationsTracker = new AsyncOperationsTracker();
            }
            syncTimer.Enabled = true;
            syncTimer.Start();

            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            // Disabled first so that no new tick starts while the tracker is being shut down.
            syncTimer.Enabled = false;

            AsyncOperationsTracker asyncOperationsTrackerLocal;
            lock (syncLock)
            {
                // Assumes StartAsync ran earlier; otherwise the tracker is null and CancelAll
                // throws.
                asyncOperationsTrackerLocal = asyncOperationsTracker!;
                asyncOperationsTracker = null;
            }
            asyncOperationsTrackerLocal.CancelAll();
            await asyncOperationsTrackerLocal.WaitAllForCompletion(cancellationToken);
            asyncOperationsTrackerLocal.Dispose();
        }
    }
}

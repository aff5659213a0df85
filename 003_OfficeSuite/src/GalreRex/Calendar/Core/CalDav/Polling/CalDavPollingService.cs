/*
 * Runs the synchronizator's Sync on a one-shot timer, about five seconds after construction and
 * then five seconds after each poll ends. The Elapsed handler re-arms the timer itself, but only
 * while the token it captured before polling is uncancelled. Stop cancels the current
 * CancellationTokenSource and swaps in a new one, so later polls get a fresh token.
 * PollImmediately chains Stop, Poll and Start, and pollLock keeps its Sync from overlapping a
 * timer-driven one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace OfficeSuite.Calendar.Core.CalDav.Polling
{
    public class CalDavPollingService : IDisposable
    {
        private readonly ICalendarSynchronizator synchronizator;

        /// <summary>
        /// AutoReset is false, so the timer fires once per arm; with Enabled already true, the
        /// first tick comes 5000 ms after construction without any call to Start.
        /// </summary>
        private readonly System.Timers.Timer syncTimer = new System.Timers.Timer
        {
            Enabled = true,
            AutoReset = false,
            Interval = 5000
        };

        private bool disposed;

        /// <summary>
        /// Stop replaces this source, so Poll and the Elapsed handler read the field each time they
        /// need a token rather than keeping one.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

        private readonly SemaphoreSlim pollLock = new SemaphoreSlim(1, 1);

        public CalDavPollingService(ICalendarSynchronizator synchronizator)
        {
            this.synchronizator = synchronizator;

            // Cancellation ends the loop silently. The timer is not restarted here, so only Start
            // resumes polling. Other exceptions are swallowed and polling continues.
            this.syncTimer.Elapsed += async (s, o) =>
            {
                // Captured before Poll so that a Stop during the poll, which cancels this token
                // before swapping the source, keeps this tick from re-arming the timer.
                var token = this.cancellationTokenSource.Token;
                try
                {
                    await this.Poll();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception)
                {
                }

                try
                {
                    if (!token.IsCancellationRequested)
                    {
                        this.syncTimer.Start();
                    }
                }
                catch (ObjectDisposedException)
                {
                }
            };
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.cancellationTokenSource.Cancel();
                    this.syncTimer.Dispose();
                    this.cancellationTokenSource.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// One sync at a time: a poll waits for a cancelled one still running to end.
        /// </summary>
        private async Task Poll()
        {
            await this.pollLock.WaitAsync();
            try
            {
                await this.synchronizator.Sync(this.cancellationTokenSource.Token);
            }
            finally
            {
                this.pollLock.Release();
            }
        }

        public async Task PollImmediately()
        {
            // An exception from Poll propagates and skips Start, so the timer stays stopped.
            this.Stop();
            await this.Poll();
            this.Start();
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        public void Start()
        {
            this.syncTimer.Enabled = true;
            this.syncTimer.Start();
        }

        public void Stop()
        {
            this.syncTimer.Enabled = false;
            this.cancellationTokenSource.Cancel();
            this.cancellationTokenSource.Token.WaitHandle.WaitOne();
            this.cancellationTokenSource.Dispose();
            this.cancellationTokenSource = new CancellationTokenSource();
        }
    }
}

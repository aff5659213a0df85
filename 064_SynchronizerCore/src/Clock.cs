/*
 * Runs a recurring alarm callback. A System.Timers.Timer fires once after the due time, and the
 * handler queues the alarm work onto the supplied single-thread scheduler. There OnAlarm runs
 * through an exponential-backoff retry strategy, and ShouldRetry decides which exceptions are
 * retried. When that work ends, the timer is re-armed with the period, so the next alarm is
 * counted from the end of the previous run. Stop clears the started flag and cancels the shared
 * token, and Dispose calls Stop first if the clock is still started.
 */
using System;
using System.Timers;
using System.Threading.Tasks;
using System.Threading;
using Synchronizer.Core.Threading;

namespace Synchronizer.Core
{
    public class Clock : IClock
    {
        /// <summary>
        /// Passed as the retry count to every strategy built in Start; the constructor fixes it at
        /// int.MaxValue.
        /// </summary>
        private readonly int maxRetryCount;
        /// <summary>
        /// Every alarm runs on this scheduler's one thread, so alarm work is serialized with
        /// anything else queued there.
        /// </summary>
        private readonly SingleThreadTaskScheduler scheduler;
        private readonly System.Timers.Timer timer;
        /// <summary>
        /// Replaced on each Start and cancelled by Stop; its token goes to the retry strategy so
        /// Stop can end a pending retry.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Read by the elapsed handler both before calling OnAlarm and before re-arming; clearing
        /// it in Stop ends the cycle.
        /// </summary>
        private bool started;
        private RetryExponentialBackoffStrategy retryStrategy;
        /// <summary>
        /// Interval used for every firing after the first, which uses dueTime.
        /// </summary>
        private TimeSpan period;
        private bool disposed;

        public Clock(SingleThreadTaskScheduler scheduler)
        {
            this.scheduler = scheduler;
            this.maxRetryCount = int.MaxValue;
            this.timer = new System.Timers.Timer();
        }

        /// <summary>
        /// Invoked on each alarm through the retry strategy, which supplies the int argument; when
        /// null, the alarm does nothing but still re-arms.
        /// </summary>
        public Func<int, Task> OnAlarm { get; set; }

        public Func<Exception, bool> ShouldRetry { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// dueTime delays the first alarm and period delays each later one; maxDelay is handed to
        /// the backoff strategy together with the retry count.
        /// </summary>
        public void Start(TimeSpan dueTime, TimeSpan period, TimeSpan maxDelay)
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Trying to start Clock after it was disposed");
            }

            // Set before the timer starts so the first handler run sees the clock as started.
            started = true;
            cts = new CancellationTokenSource();
            retryStrategy = new RetryExponentialBackoffStrategy(maxDelay, maxRetryCount);
            this.period = period;

            this.timer.Interval = dueTime.TotalMilliseconds;
            // One-shot firing: the handler re-arms after the alarm work, so a slow alarm does not
            // stack up behind the next tick.
            this.timer.AutoReset = false;
            // Subscribed on each Start and removed in Stop, which keeps Start/Stop pairs from
            // adding the handler twice.
            this.timer.Elapsed += TimerElapsed;
            this.timer.Start();
        }

        public void Start(int dueTime, int period, int maxDelay)
        {
            // Milliseconds overload; for example, Start(0, 60000, 300000) fires almost at once and
            // then about a minute after each run ends.
            Start(TimeSpan.FromMilliseconds(dueTime), TimeSpan.FromMilliseconds(period), TimeSpan.FromMilliseconds(maxDelay));
        }

        public void Stop()
        {
            if (disposed)
            {
                throw new ObjectDisposedException("Trying to stop Clock after it was disposed");
            }

            this.timer.Stop();
            this.timer.Elapsed -= TimerElapsed;
            started = false;
            // Null-conditional because Stop can run before any Start has created a token source.
            this.cts?.Cancel();
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here without touching the timer again.
            if (disposed) { return; }

            if (disposing)
            {
                // Dispose managed resources - class internals
                if (started)
                {
                    // Runs before disposed is set, because Stop throws once the clock is disposed.
                    Stop();
                }

                this.timer.Dispose();
                this.cts?.Dispose();
            }

            this.disposed = true;

        }

        /// <summary>
        /// An event handler, hence async void; alarm exceptions are caught inside the lambda so
        /// they do not escape the handler.
        /// </summary>
        private async void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            await InvokeOnSyncScheduler(async () =>
            {
                try
                {
                    // Stop may have run between the timer firing and this work reaching the
                    // scheduler thread.
                    if (this.started)
                    {
                        if (this.OnAlarm != null)
                        {
                            await this.retryStrategy.ExecuteWithRetryAsync(this.OnAlarm, this.ShouldRetry, this.cts.Token);
                        }
                    }
                }
                catch (OperationCanceledException)
                { }
                catch (Exception)
                {
                    // A failed alarm is tried again at the next period.
                }

                if (this.started)
                {
                    // Since AutoReset is false, setting the period and starting again yields
                    // exactly one more firing.
                    this.timer.Interval = this.period.TotalMilliseconds;
                    this.timer.Start();
                }
            });
        }

        private Task InvokeOnSyncScheduler(Action action)
        {
            // CancellationToken.None keeps the work from being cancelled before it is queued;
            // passing this.scheduler forces it onto the scheduler's thread.
            return Task.Factory.StartNew(
               action,
               CancellationToken.None,
               TaskCreationOptions.None,
               this.scheduler);
        }
    }
}

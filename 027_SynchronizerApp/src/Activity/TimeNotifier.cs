/*
 * Raises DayChanged each time a full day of UTC time has passed, checked by polling on a timer.
 * The constructor records the current UTC moment as the baseline and wires the timer to Update.
 * Start and Stop switch the timer on and off, and the isStarted flag makes repeated calls do
 * nothing. On each tick Update compares now with the baseline, and once a day has passed it moves
 * the baseline and fires the event. Dispose stops and releases the timer, and after that Start and
 * Stop throw.
 */
using System;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SynchronizerApp.Activity
{
    /// <summary>
    /// Class for notifying about date change
    /// </summary>
    public class TimeNotifier : IDisposable
    {
        /// <summary>
        /// Poll interval, so a passed day is noticed at most this long after it passes.
        /// </summary>
        private const int IntervalMs = 600000; // 10 minutes

        /// <summary>
        /// Baseline for measuring elapsed time; it is a moment, not a calendar date.
        /// </summary>
        private DateTime currentDate;
        private Timer timer;

        private bool isStarted;

        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeNotifier"/> class.
        /// </summary>
        public TimeNotifier()
        {
            currentDate = DateTime.UtcNow;

            timer = new Timer();
            timer.Elapsed += TimerOnTick;
            // With AutoReset the timer keeps firing every interval until Stop is called.
            timer.AutoReset = true;
            timer.Interval = IntervalMs;
        }

        public event EventHandler<EventArgs>? DayChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            ThrowIfDisposed();

            if (!isStarted)
            {
                timer.Start();
                isStarted = true;
            }
        }

        public void Stop()
        {
            ThrowIfDisposed();

            if (isStarted)
            {
                timer.Stop();
                isStarted = false;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stop runs before disposed is set, so its ThrowIfDisposed check still passes.
                Stop();
                timer.Dispose();
            }

            disposed = true;
        }

        private void TimerOnTick(object? sender, EventArgs e)
        {
            Update();
        }

        private void Update()
        {
            var dateTimeUtc = DateTime.UtcNow;
            // Compares elapsed time, not calendar days: with a 09:00 UTC baseline, the first tick
            // at or after 09:00 the next day fires, up to one interval late.
            if (dateTimeUtc - currentDate >= TimeSpan.FromDays(1))
            {
                // The baseline moves to this tick's time, so the next event comes at least a day
                // after this tick.
                currentDate = dateTimeUtc;
                DayChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(TimeNotifier));
            }
        }
    }
}

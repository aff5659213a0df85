namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using QuareFen.Core.Contracts.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Class :: Container used to load and survey settings to create json object TSettingsClass
    /// Thread sync required at 3 levels
    /// 1) Thread access to timer
    /// 2) FileWatcher setting updates to wanting to access Timer object
    /// 3) LoadAsync() File load actions
    /// </summary>
    /// <typeparam name="TSettingsClass">ust derived from Type JSONFileContainer</typeparam>
    internal abstract class SynchronizedJSONFileContainer<TSettingsClass> : JSONFileContainer<TSettingsClass>
    {
        /// <summary>
        /// Timer used to force not more than one update per second
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Infinite timeout, used to stop the timer from firing
        /// </summary>
        private readonly int Infinite = -1;

        /// <summary>
        /// 1 second in milliseconds
        /// </summary>
        private readonly int oneSecondInMs = 1000;

        /// <summary>
        /// 10 sec in ms
        /// </summary>
        private readonly int tenSecondsInMS = 10000;

        /// <summary>
        /// Has indication that settings have changed in file so we update
        /// </summary>
        private volatile bool hasChanged;

        /// <summary>
        /// Indication that ResetTimer has been called as we are shutting down
        /// </summary>
        private volatile bool isDisposed;

        /// <summary>
        /// Cleared when a tick stops the timer and set again when OnFileChanged restarts it, so a
        /// change arriving while a reload is already pending does not push the due time back.
        /// </summary>
        private volatile bool isTimerRunning;

        /// <summary>
        /// Synchronization object used because we dynamically recreate timer on certain timer object
        /// exceptions
        /// </summary>
        private AutoResetEvent autoResetEvent = new AutoResetEvent(false);

        /// <summary>
        /// Wait time to give update before giving up and attempting to create a new timer
        /// </summary>
        private const int WaitForTimerInMs = 2000;

        public SynchronizedJSONFileContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, string settingsFilePath, ILogger logger) : base(allSettings, settingsFilePath, logger)
        {
            this.logger.LogDebug($"SynchronizedJSONFileContainer.ctor: Entry");

            // The first tick comes one second after construction and then the timer stays stopped
            // (period -1), so later ticks happen only when UpdateTimer arms it again.
            timer = new Timer(HandleFileChange, null, this.oneSecondInMs, this.Infinite);

            isTimerRunning = true;
        }


        /// <summary>
        /// Recreates the timer after HandleTimerException has disposed it and nulled the field;
        /// other threads wait up to two seconds on the event before trying to create one
        /// themselves.
        /// </summary>
        private Timer Timer
        {

            get
            {

                if (timer == null)
                {
                    // The event starts unsignalled, so the first caller to find a null timer
                    // always waits the full two seconds before creating a replacement.
                    if (!autoResetEvent.WaitOne(WaitForTimerInMs))
                    {
                        logger.LogWarn($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(Timer)}: Timer creation lock - Wait timed out, will attempt to create a new Timer");
                    }

                    // check in timer is still null since lock was acquired by other thread
                    // and timer is recreated yet.
                    if (timer == null)
                    {
                        logger.LogInfo($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(Timer)}: Creating new Timer");
                        timer = new Timer(HandleFileChange, null, this.oneSecondInMs, this.Infinite);
                    }

                    logger.LogDebug($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(Timer)}: Releasing lock for Timer Create");
                    // Signals the next thread that is waiting, whether or not this thread created
                    // the timer.
                    autoResetEvent.Set();
                }
                return this.timer;
            }

        }




        /// <summary>
        /// Set hasChanged to be true forcing another load and resets the timer for another 10 seconds if time is not running currently
        /// </summary>
        protected override void OnFileChanged()
        {
            logger.LogDebug($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(OnFileChanged)}: Entry");

            

            // A null timer means HandleTimerException has discarded it or Dispose is in progress;
            // the change is dropped here, not queued.
            if (this.timer == null)
            {

                string message = isDisposed ? "JsonContainer is being disposed." : "Timer is not setup yet so Teams integration cannot respond to file changes for the JsonContainer, this should be transient failure.";
                logger.LogWarn($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(OnFileChanged)}: {message}");
                return;
            }


            // Set before arming the timer so that a tick which has already started still sees the
            // change and reloads.
            hasChanged = true;

            if (!isTimerRunning && ! isDisposed)
            {
                // Waits ten seconds from the first change, and changes made during that wait only
                // set the flag, so a burst of writes gives a single reload.
                isTimerRunning = UpdateTimer(this.tenSecondsInMS, this.Infinite);
            }


        }




        /// <summary>
        /// Retries once after discarding the timer, so the Timer getter builds a new one; the
        /// second failure returns false and the timer stays stopped.
        /// </summary>
        private bool UpdateTimer(int dueTime, int period, bool failureReovery = false)
        {

            try
            {
                return Timer.Change(dueTime, period);
            }
            catch (ObjectDisposedException odex)
            {
                HandleTimerException(odex, $"Timer has been disposed, JsonContainer will no longer response to updates for changes to jsoneContainter.  Is containter disposed: {isDisposed}");

                // After Dispose a dead timer is expected, so no replacement is created.
                if (isDisposed || failureReovery)
                {
                    return false;
                }

                return UpdateTimer(dueTime, period, true);
            }
            catch (Exception ex)
            {
                HandleTimerException(ex, "Unhandled exception caught while attempting to update timer, if the issue is persistent this will cause the jsonContainer to no longer pick up changes.");
                if (failureReovery)
                {
                    return false;
                }

                return UpdateTimer(dueTime, period, true);
            }
            
            

        }


        private void HandleTimerException(Exception ex, string message)
        {

            // Clean up the existing timer as we do not know its state.
            if (timer != null)
            {
                timer.Dispose();
            }

            timer = null;


            logger.LogWarn($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(HandleTimerException)}: {message}");

            logger.LogWarn($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(HandleTimerException)}", ex);


        }




        /// <summary>
        /// If settings have changed then load again and update Outlook Addin
        /// </summary>
        /// <param name="data"></param>
        private void HandleFileChange(object data)
        {
            logger.LogDebug($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(HandleFileChange)}: Entry");


            // Stops the timer first, so isTimerRunning is false whenever the stop succeeds and the
            // next OnFileChanged can arm it again.
            isTimerRunning = !UpdateTimer(this.Infinite, this.Infinite);

            // We're after potentially two state changes before we do a load
            // 1) A timeout of the timer
            // 2) Has changed to true set in OnFileChanged

            if (hasChanged)
            {
                // Cleared before the load starts, so a change that arrives during the load sets
                // the flag again and gets its own reload.
                hasChanged = false;

                logger.LogInfo($"{nameof(SynchronizedJSONFileContainer<TSettingsClass>)}.{nameof(HandleFileChange)}: Timer ticked and the file has changed. Loading it again");
                LoadAsync().Forget(logger);
            }
        }



        public override void Dispose()
        {
            // Set before the timer is disposed, so a concurrent UpdateTimer that hits
            // ObjectDisposedException gives up and does not build a new timer.
            isDisposed = true;

            base.Dispose();


            if (timer != null)
            {
                timer.Dispose();
            }

            if (autoResetEvent != null)
            {
                this.autoResetEvent.Dispose();
            }
        }
    }
}

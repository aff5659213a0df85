/*
 * Reloads the desktop config at most once a minute. A file change only sets hasChanged, and a
 * repeating 60-second System.Timers.Timer started in the constructor reloads through LoadAsync on
 * the next tick when the flag is set, then clears it. ApplySettings writes the login state,
 * device, machine and session ids and the user oid, upn and tenant under an empty key rather than
 * under a per-user oid.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Timers;

    internal sealed class TeatordaNoConfigContainer : JSONFileContainer<DesktopConfig>
    {
        private readonly System.Timers.Timer timer;

        private bool hasChanged;

        public TeatordaNoConfigContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, string path, QuareFen.Core.Contracts.Interfaces.ILogger logger)
            : base(allSettings, path, logger)
        {

            logger.LogDebug($"{nameof(TeatordaNoConfigContainer)}.ctor: Entry");


            // AutoReset defaults to true, so the timer fires every 60 seconds. A change made 10
            // seconds after a tick is loaded about 50 seconds later, and several changes within
            // that minute lead to one load.
            timer = new System.Timers.Timer { Interval = 60000 };
            timer.Elapsed += this.Timer_Tick;
            timer.Start();

        }


        protected override void OnFileChanged()
        {
            logger.LogDebug($"{nameof(TeatordaNoConfigContainer)}.{nameof(OnFileChanged)}: Entry");


            if (this.timer == null)
            {
                logger.LogWarn($"{nameof(TeatordaNoConfigContainer)}.{nameof(OnFileChanged)}: Timer is not setup yet so addin cannot respond to file changes for DesktopConfig, this should be transient failure.");
                return;
            }

            this.hasChanged = true;

            // The timer already runs from the constructor onward, so Start only matters if it has
            // been stopped, for example by Dispose.
            if (!this.timer.Enabled)
            {
                this.timer.Start();
            }
        }


        /// <summary>
        /// Read only value - to update override the ApplySettings, and clear down first before any settings are applied
        /// </summary>
        public override IDictionary<string, Dictionary<Setting, SettingItem>> UserSettings
        {
            get
            {

                return this.userSettings;
            }

        }


        protected override void ApplySettings(DesktopConfig config)
        {
            logger.LogDebug($"{nameof(TeatordaNoConfigContainer)}.{nameof(ApplySettings)}: Entry");

            if (config == null)
            {
                logger.LogWarn($"{nameof(TeatordaNoConfigContainer)}.{nameof(ApplySettings)}: config is null");
                return;
            }

            // The empty key is used for every value below, so these writes never land in a user's
            // oid entry.
            string fallbackKey = string.Empty;

            // IsLoggedOut is inverted before being stored under IsUserLoggedInToTeams.
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.IsUserLoggedInToTeams, !config.IsLoggedOut);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsDeviceId, config.DeviceInfoId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserOID, config.UserOID);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsMachineId, config.MachineId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeatordaNoSessionId, config.DesktopSessionId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserUpn, config.TeamsUpnWindowUserUpn);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserTID, config.UserTID);

        }


        /// <summary>
        /// Elapsed runs on a thread-pool thread, so this can run at the same time as OnFileChanged
        /// setting the flag.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {

            logger.LogDebug($"{nameof(TeatordaNoConfigContainer)}.{nameof(Timer_Tick)}: Entry");

            if (this.hasChanged)
            {
                logger.LogInfo($"{nameof(TeatordaNoConfigContainer)}.{nameof(Timer_Tick)}: Timer ticked and the file has changed. Loading it again");
                // LoadAsync is started and not awaited, so the flag is cleared while the load may
                // still be running.
                this.LoadAsync().Forget(logger);
                this.hasChanged = false;
            }
        }

        /// <summary>
        /// Stops the timer and detaches Timer_Tick after the base container has been disposed, so
        /// no further reloads are queued.
        /// </summary>
        public override void Dispose()
        {

            base.Dispose();

            if (timer != null)
            {
                this.timer.Stop();
                this.timer.Elapsed -= Timer_Tick;
            }
        }
    }
}

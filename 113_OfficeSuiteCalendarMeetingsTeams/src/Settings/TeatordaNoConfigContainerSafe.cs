namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using QuareFen.Core.Contracts.Interfaces;
    using System.Collections.Generic;

    /// <summary>
    /// Uses the one-second start and ten-second throttle from SynchronizedJSONFileContainer in
    /// place of the one-minute poll used by TeatordaNoConfigContainer.
    /// </summary>
    internal sealed class TeatordaNoConfigContainerSafe : SynchronizedJSONFileContainer<DesktopConfig>
    {
        public TeatordaNoConfigContainerSafe(IReadOnlyDictionary<Setting, SettingItem> allSettings, string path, ILogger logger)
            : base(allSettings, path, logger)
        {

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

        /// <summary>
        /// Set hasChanged to be true forcing another load and resets the timer for another 10 seconds if time is not running currently
        /// </summary>
        protected override void OnFileChanged()
        {
            base.OnFileChanged();
        }

        protected override void ApplySettings(DesktopConfig config)
        {

            logger.LogDebug($"{nameof(TeatordaNoConfigContainerSafe)}.{nameof(ApplySettings)}: Entry");

            if (config == null)
            {
                logger.LogWarn($"{nameof(TeatordaNoConfigContainerSafe)}.{nameof(ApplySettings)}: config is null");
                return;
            }

            // The empty key writes to the fallback entry, not to any single user's entry, the same
            // as in TeatordaNoConfigContainer.
            string fallbackKey = string.Empty;

            // IsLoggedOut is inverted before being stored under IsUserLoggedInToTeams; the field
            // order matches TeatordaNoConfigContainer.
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.IsUserLoggedInToTeams, !config.IsLoggedOut);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsDeviceId, config.DeviceInfoId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserOID, config.UserOID);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsMachineId, config.MachineId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeatordaNoSessionId, config.DesktopSessionId);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserUpn, config.TeamsUpnWindowUserUpn);
            this.CheckChangesForUserOrFallback(fallbackKey, Setting.TeamsUserTID, config.UserTID);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using QuareFen.Core.Contracts.Interfaces;
    using System.Collections.Generic;

    /// <summary>
    /// Class used to load in the json settings file into a JSON model which is updated whenever the file changes
    /// </summary>
    internal sealed class TeamsSettingsJsonContainer : JSONFileContainer<EnvConfig>
    {
        public TeamsSettingsJsonContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, string path, ILogger logger)
            : base(allSettings, path, logger)
        {
            this.logger.LogDebug($"{nameof(TeamsSettingsJsonContainer)}.ctor: Entry");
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
        /// Reloads on every change event with no throttle, so a burst of writes gives one load per
        /// event.
        /// </summary>
        protected override void OnFileChanged()
        {
            logger.LogDebug($"{nameof(TeamsSettingsJsonContainer)}.{nameof(OnFileChanged)}: Entry");
            LoadAsync().Forget(logger);
        }

        /// <summary>
        /// Override of ApplySettings since base class does not support the nested Properties
        /// At present only used if a settings file is detected
        /// </summary>
        protected override void ApplySettings(EnvConfig config)
        {
            logger.LogDebug($"{nameof(TeamsSettingsJsonContainer)}.{nameof(ApplySettings)}: Entry");

            if (config == null)
            {
                logger.LogWarn($"{nameof(TeamsSettingsJsonContainer)}.{nameof(ApplySettings)}: config is null");
                return;
            }


            logger.LogInfo($"{nameof(TeamsSettingsJsonContainer)}.{nameof(ApplySettings)}: Applying settings for => {config.ToString()}");

            // Update Settings
            this.CheckForChanges(Setting.TeamsEnvironment, config.Environment);
            // These go into the global settings, not into any per-user entry.
            this.CheckForChanges(Setting.TeamsRing, config.Ring);
            this.CheckForChanges(Setting.TeamsVersion, config.Version);


            // A file without a nested Settings block still updates environment, ring and version.
            if (config.Settings != null)
            {
                ApplyOutlookSettingChanges(config.Settings);

            }

            logger.LogDebug("TeamsSettingsJsonContainer.ApplySettings: Exit");
        }
    }
}

/*
 * Turns each parsed TMASettingsConfig into setting values. ApplySettings first checks the config
 * with the validator, then writes the primary user's ECS, identity, Outlook and policy values at
 * the top level. It then writes identity, Outlook and policy values per active user, keyed by oid,
 * and finally the desktop and primary-user values. Between loads it keeps the cached primary oid
 * and the keys of userSettings, and these decide whether per-user entries are cleared before new
 * ones are written. File changes reach it through the throttling timer of
 * SynchronizedJSONFileContainer.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using QuareFen.Core.Contracts.Interfaces;
    using OfficeSuite.Calendar.Meetings.Teams.Discovery;
    using OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// TMASettingsJsonContainer : This class is used for deserializing the tma_settings json obtained from file tma_settings.json or from desktop connector.
    /// This class will be used generically for all users and expects all relevant information such as user levels settings defined in json format. 
    /// </summary>
    internal class TMASettingsJsonContainer : SynchronizedJSONFileContainer<TMASettingsConfig>
    {
        /// <summary>
        /// Its result decides whether ApplySettings goes on, returns without writing anything, or
        /// throws.
        /// </summary>
        private readonly ITeamsSettingsValidator teamsSettingsValidator;

        /// <summary>
        /// Oid of the primary user from the last applied config. It starts empty, so the first load
        /// with a non-empty primary oid always clears the user settings.
        /// </summary>
        private string primaryTeamsUserOid = string.Empty;

        /// <summary>
        /// TMASettingsJsonContainer constructor.
        /// </summary>
        /// <param name="allSettings">Default(Hardcoded) settings which will be loaded in case validation for tma_settings fails.</param>
        /// <param name="path">File path for the path containing the latest config settings.</param>
        /// <param name="teamsSettingsValidator">A validator interface object for tma_settings.json file.</param>
        /// <param name="logger">Logger object.</param>
        public TMASettingsJsonContainer(IReadOnlyDictionary<Setting, SettingItem> allSettings, string path, ITeamsSettingsValidator teamsSettingsValidator, ILogger logger)
            : base(allSettings, path ?? FileLocationConstants.TMASettingsFilePath, logger)
        {
            // Stored as given and called on every load. A null path was already replaced by
            // FileLocationConstants.TMASettingsFilePath in the base call.
            this.teamsSettingsValidator = teamsSettingsValidator;
        }

        /// <summary>
        /// Read only value - to update override the ApplySettings, and clear down first before any settings are applied
        /// </summary>
        public override IDictionary<string, Dictionary<Setting, SettingItem>> UserSettings
        {
            get
            {
                // Returns the inherited dictionary itself, so callers see the later clears and
                // writes made by ApplySettings.
                return userSettings;
            }
        }

        /// <summary>
        /// Delegates to SynchronizedJSONFileContainer, which sets hasChanged and starts a
        /// ten-second timer only when none is running, so a burst of file changes leads to one
        /// reload.
        /// </summary>
        protected override void OnFileChanged()
            => base.OnFileChanged();

        protected override void ApplySettings(TMASettingsConfig config)
        {

            logger.LogDebug($"TMASettingsJsonContainer.ApplySettings: Entry");

            // Taken before any reset, so it lists the users written by the previous load.
            var previousUserOids = GetPreviousSignedInUsers();

            // defaultTeamsApp is passed as an int when it parses, otherwise as null. For example,
            // "2" gives 2, while "abc" or a null config gives null.
            var isConfigValid = teamsSettingsValidator.Validate(config, int.TryParse(config?.defaultTeamsApp, out var defaultTeamsApp) ? defaultTeamsApp : null);

            // None means the config is valid. Every other result either returns or throws below.
            if (isConfigValid != TeamsSettingsValidationResult.None)
            {

                switch (isConfigValid)
                {
                    // These two results count as a sign-out only when the first primary account
                    // exists but has a blank oid or upn. In that case nothing is applied and
                    // earlier values stay. Otherwise break falls through to the throw.
                    case TeamsSettingsValidationResult.PossibleSignOut:
                    case TeamsSettingsValidationResult.PrimaryUserInvalid:

                        // Validating if possible sign out state is really a sign out state
                        if (config.primaryUsers != null && config.primaryUsers.accounts != null && config.primaryUsers.accounts[0] != null)
                        {
                            UserConfig primaryUser = config.primaryUsers.accounts[0];

                            if (string.IsNullOrWhiteSpace(primaryUser.oid) || string.IsNullOrWhiteSpace(primaryUser.upn))
                            {
                                logger.LogError($"TMASettingsJsonContainer.ApplySettings: No primary user found, we'll skip applying settings for user : oid={primaryUser?.oid}, upn={primaryUser.upn}");
                                return;
                            }
                        }

                        // If not continue to throw the error
                        break;

                    // Returns without writing or throwing, so the values from the previous load
                    // stay in place.
                    case TeamsSettingsValidationResult.ActiveT1Client:
                        logger.LogInfo($"TMASettingsJsonContainer.ApplySettings: teams1 is detected as Active Teams Flavor. Resetting settings infra.");
                        return;
                }

                // Reached for any result not handled above and for the sign-out cases that did not
                // return. The exception propagates out of ApplySettings.
                logger.LogError($"TMASettingsJsonContainer.ApplySettings: TMASettingsConfig is not valid {isConfigValid}");
                throw new Exception("TMASettingsConfig is not valid. Settings Infra can not be loaded for T2");
            }


            // The primary is the first entry of primary_user accounts. Its oid keys the
            // tma_ecs_settings lookup below.
            var primaryTMAConfig = config.primaryUsers.accounts?[0];

            config.tmaEcsSettings.TryGetValue(primaryTMAConfig.oid, out OutlookAddinSettings settings);

            logger.LogDebug($"TMASettingsJsonContainer.ApplySettings: Applying settings for tma_ecs_settings => {settings.ToString()}");



            // Updates the cached primary OID and clears user settings when the primary or the set
            // of users changes; the settings below are applied whatever its value.
            if (!string.Equals(primaryTeamsUserOid, primaryTMAConfig.oid) || !previousUserOids.Contains(primaryTMAConfig.oid)
                || previousUserOids.Any(userOid => config.activeUsers?.accounts?.Any(a => a != null && a.oid == userOid) != true))
            {
                // Example: on the first load the cached oid is empty and the primary is "A", so it
                // becomes "A" and userSettings is cleared. Later, with previous keys {A, B},
                // primary A and active users [A], B is no longer active, so the settings are
                // cleared again even though the primary did not change.
                logger.LogDebug($"TMASettingsJsonContainer.ApplySettings: Setting primary user from {primaryTeamsUserOid} to {primaryTMAConfig.oid}");
                primaryTeamsUserOid = primaryTMAConfig.oid;
                ResetUserSettings();
            }

            // Update Settings
            this.CheckForChanges(Setting.TeamsEnvironment, settings.environment);
            // Environment and ring come from the primary's ECS block, while the identity values
            // below come from the primary account itself.
            this.CheckForChanges(Setting.TeamsRing, settings.ring);

            this.CheckForChanges(Setting.TeamsUserUpn, primaryTMAConfig.upn);
            this.CheckForChanges(Setting.TeamsUserOID, primaryTMAConfig.oid);
            this.CheckForChanges(Setting.TeamsUserTID, primaryTMAConfig.tenantId);


            // The primary's Outlook and policy values go to the top level. The policy values are
            // written through the per-user method with an empty oid.
            ApplyOutlookSettingChanges(settings);
            ApplyPolicySettingsChanges(settings.PolicySettings);


            // Apply settings which are common for active users - like port, authority_url etc.
            this.ApplySettingsForUser(config);

            // desktop_config is optional. When it is absent, the desktop values keep whatever the
            // last load wrote.
            if (config.desktopConfig != null)
            {
                logger.LogDebug($"TMASettingsJsonContainer.ApplySettings: Applying settings for desktop_config => {config.desktopConfig.ToString()}");

                // Update Settings
                var desktopConfig = config.desktopConfig;

                this.TrackDesktopConfigChanges(desktopConfig);
            }

            if (primaryTMAConfig != null)
            {
                logger.LogDebug($"TMASettingsJsonContainer.ApplySettings: Applying settings for primary_user");

                // Writes cloud alongside the primary's oid, upn and tenant at the top level.
                this.TrackPrimaryUserConfigChanges(primaryTMAConfig);
            }


            logger.LogDebug("Exit");

        }


        private void ApplySettingsForUser(TMASettingsConfig config)
        {
            logger.LogDebug($"TMASettingsJsonContainer.ApplySettingsForUser: Entry");

            // Throws when active_users is missing or empty. By then the primary's top-level values
            // have already been written, so the failed load leaves them updated.
            if (config.activeUsers == null || config.activeUsers.accounts == null || config.activeUsers.accounts.Count == 0)
            {
                logger.LogError("TMASettingsJsonContainer.ApplySettingsForUser: Configurations are not complete. Hence settings can not be loaded");
                throw new Exception($"{nameof(TMASettingsJsonContainer)}.{nameof(ApplySettingsForUser)}: Configurations are not complete. Hence settings can not be loaded");
            }

            int usersNotConfigured = 0;

            foreach (var activeuser in config.activeUsers.accounts)
            {
                // An active user with no ECS block is logged and skipped, so no entry is written
                // under its oid. After a reset, that user has no per-user settings.
                if (!config.tmaEcsSettings.TryGetValue(activeuser.oid, out var settings))
                {
                    usersNotConfigured++;
                    logger.LogWarn($"TMASettingsJsonContainer.ApplySettingsForUser: ECS settings for user {activeuser.oid} is not present. Not considering this user.");
                    continue;
                }

                logger.LogDebug($"TMASettingsJsonContainer.ApplySettingsForUser: Applying settings for tma_ecs_settings for user {activeuser.oid} => {settings.ToString()}");

                // Oid, upn, tenant and cloud are stored in the entry keyed by this user's oid.
                this.TrackActiveUserConfigChanges(activeuser, activeuser.oid);



                ApplyOutlookSettingChangesForUser(settings, activeuser.oid);

                // If PolicySettings is null, an error is logged and no policy value is written for
                // this user.
                ApplyPolicySettingsChangesForUserOrFallback(settings.PolicySettings, activeuser.oid);

            }

            logger.LogDebug($"TMASettingsJsonContainer.ApplySettingsForUser: Exit");
        }

        /// <summary>
        /// Clears every user entry; the fallback values are kept outside userSettings.
        /// </summary>
        private void ResetUserSettings()
        {
            // Once cleared, GetPreviousSignedInUsers returns an empty list until
            // ApplySettingsForUser writes entries again.
            userSettings.Clear();
        }

        /// <summary>
        /// An empty oid sends the policy values to the top level instead of to a user's entry.
        /// </summary>
        private void ApplyPolicySettingsChanges(PolicySettings settings) => ApplyPolicySettingsChangesForUserOrFallback(settings, string.Empty);

        private void TrackActiveUserConfigChanges(UserConfig config, string oid)
        {
            logger.LogDebug($"TMASettingsJsonContainer.TrackActiveUserConfigChanges: Tracking config changes for oid : {oid}");
            this.CheckChangesForUserOrFallback(oid, Setting.TeamsUserOID, config.oid);
            this.CheckChangesForUserOrFallback(oid, Setting.TeamsUserUpn, config.upn);
            this.CheckChangesForUserOrFallback(oid, Setting.TeamsUserTID, config.tenantId);
            this.CheckChangesForUserOrFallback(oid, Setting.TeamsUserCloud, config.cloud);

        }

        /// <summary>
        /// Writes the five policy values under the given oid. A null block logs an error and writes
        /// nothing, so earlier values for that key stay as they were.
        /// </summary>
        private void ApplyPolicySettingsChangesForUserOrFallback(PolicySettings settings, string oid)
        {

            if (settings != null)
            {
                this.CheckChangesForUserOrFallback(oid, Setting.AllowOutlookAddin, settings.AllowOutlookAddin);
                this.CheckChangesForUserOrFallback(oid, Setting.AllowPrivateMeetingScheduling, settings.AllowPrivateMeetingScheduling);
                this.CheckChangesForUserOrFallback(oid, Setting.AllowPrivateMeetNow, settings.AllowPrivateMeetNow);
                this.CheckChangesForUserOrFallback(oid, Setting.UpgradePolicyMode, settings.UpgradePolicyMode);
                this.CheckChangesForUserOrFallback(oid, Setting.MeetingProviderForIslandsMode, settings.MeetingProviderForIslandsMode);
            }
            else
            {
                logger.LogError($"TMASettingsJsonContainer.ApplyPolicySettingsChangesForUserOrFallback: Policy settings are not present in tma_settings. Loading default policy values as defined in Setting (Enable Teams)");
            }

        }

        private void TrackPrimaryUserConfigChanges(UserConfig config)
        {

            // Update Primary user config
            this.CheckForChanges(Setting.TeamsUserOID, config.oid);
            this.CheckForChanges(Setting.TeamsUserUpn, config.upn);
            this.CheckForChanges(Setting.TeamsUserTID, config.tenantId);
            this.CheckForChanges(Setting.TeamsUserCloud, config.cloud);

        }


        private void TrackDesktopConfigChanges(DesktopConfig config)
        {

            // IsLoggedOut is inverted before being stored. For example, IsLoggedOut false stores
            // IsUserLoggedInToTeams as true.
            this.CheckForChanges(Setting.IsUserLoggedInToTeams, !config.IsLoggedOut);
            this.CheckForChanges(Setting.TeamsDeviceId, config.DeviceInfoId);
            this.CheckForChanges(Setting.TeamsMachineId, config.MachineId);
            this.CheckForChanges(Setting.TeatordaNoSessionId, config.DesktopSessionId);
            this.CheckForChanges(Setting.TeamsVersion, config.AppVersion);

        }

        private IList<string> GetPreviousSignedInUsers()
        {
            IList<string> previousSignedInUsers = new List<string>();

            if (userSettings != null && userSettings.Any())
            {
                // Blank keys are dropped so the top-level entry does not count as a user. For
                // example, keys {"", "A"} give ["A"].
                previousSignedInUsers = userSettings.Keys.ToList().Where(key => !string.IsNullOrWhiteSpace(key)).ToList();
            }

            return previousSignedInUsers;
        }

        /// <summary>
        /// The base Dispose sets isDisposed first, so file changes that arrive during shutdown do
        /// not restart the timer.
        /// </summary>
        public override void Dispose()
            => base.Dispose();
    }







    public class UserAccounts
    {
        [Newtonsoft.Json.JsonProperty(PropertyName = "accounts")]
        public List<UserConfig> accounts { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "correlation_id")]
        public string correlation_id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "timestamp")]
        public long timestamp { get; set; }
    }


}

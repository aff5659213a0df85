/*
 * Checks parsed tma_settings data in a fixed order and reports the first problem found as a
 * TeamsSettingsValidationResult. Validate chains the private checks with && so each runs only
 * after the earlier ones pass. Each failing check writes its reason into a shared ref result and
 * returns false. Later checks index primaryUsers.accounts[0] and read tmaEcsSettings without null
 * guards, relying on that order. The active-client check maps defaultTeamsApp through
 * ActiveTeamsClient, which falls back to T1 whenever the value is missing, out of range or throws.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using System;
using System.Globalization;

namespace OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation
{
    /// <summary>
    /// Validator logic
    /// </summary>
    internal class TeamsSettingsValidator : ITeamsSettingsValidator
    {
        /// <summary>
        /// DI injected logger
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Initializes a new instance of TeamsSettingsValidator
        /// </summary>
        public TeamsSettingsValidator(ILogger logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc />
        public TeamsSettingsValidationResult Validate(TMASettingsConfig settings, int? defaultTeamsApp, bool shouldValidateActiveClient = true)
        {
            // Stays None when every check passes, so None is the result callers get for valid
            // settings.
            TeamsSettingsValidationResult validationResult = TeamsSettingsValidationResult.None;

            try
            {
                // Short-circuiting stops at the first failing check and leaves its result in
                // place. With shouldValidateActiveClient false the T1 check is skipped entirely,
                // so a null defaultTeamsApp cannot fail validation.
                if (ValidateSettingsNotNull(settings, ref validationResult) &&
                    (!shouldValidateActiveClient || ValidateIsT1NotActive(settings, defaultTeamsApp, ref validationResult)) &&
                    ValidateHasPrimaryAccount(settings, ref validationResult) &&
                    ValidateEcsSettingsPresent(settings, ref validationResult) &&
                    ValidateEcsSettingsPresentForPrimaryAccount(settings, ref validationResult))
                {
                    // Called last and its bool is not needed; on failure it still records
                    // ActiveUsersInvalid through the ref argument.
                    ValidateEcsSettingsHasDetails(settings, ref validationResult);
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError($"TeamsSettingsValidator.Validate", exception);
                // Any exception thrown inside the checks replaces a partially set result with
                // Unknown.
                validationResult = TeamsSettingsValidationResult.Unknown;
            }

            this.logger.LogInfo("TeamsSettingsValidator.Validate: Valid tma_settings.json file");

            return validationResult;
        }

        private bool ValidateSettingsNotNull(TMASettingsConfig settings, ref TeamsSettingsValidationResult validationResult)
        {
            if (settings == null)
            {
                this.logger.LogError($"TeamsSettingsValidator.ValidateSettingsNotNull: Settings is null");
                validationResult = TeamsSettingsValidationResult.NoSettingsData;
                return false;
            }

            return true;
        }

        private bool ValidateIsT1NotActive(TMASettingsConfig settings, int? defaultTeamsApp, ref TeamsSettingsValidationResult validationResult)
        {
            this.logger.LogDebug($"{nameof(TeamsSettingsValidator)}.{nameof(ValidateIsT1NotActive)}: Default teams app read is {defaultTeamsApp}");
            // A null or out-of-range defaultTeamsApp resolves to T1 here and so fails this check;
            // for example defaultTeamsApp = 2 returns T1 from the range test and yields
            // ActiveT1Client.
            if (ActiveTeamsClient(settings, defaultTeamsApp) == TeamsClientVersion.T1)
            {
                this.logger.LogWarn("TeamsSettingsValidator.ValidateIsT1NotActive: Active Teams App set to Teams1. " +
                    "If you are not using teams 2.1 client, try using app switcher at the top left corner to " +
                    "switch to latest teams client.");
                validationResult = TeamsSettingsValidationResult.ActiveT1Client;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the first account is treated as primary, and an empty oid counts as missing because
        /// later checks look up ECS settings by that oid.
        /// </summary>
        private bool ValidateHasPrimaryAccount(TMASettingsConfig settings, ref TeamsSettingsValidationResult validationResult)
        {
            // Check primary account is not null
            if (settings.primaryUsers == null ||
                settings.primaryUsers.accounts == null ||
                settings.primaryUsers.accounts.Count == 0 ||
                settings.primaryUsers.accounts[0] == null ||
                string.IsNullOrEmpty(settings.primaryUsers.accounts[0].oid))
            {
                //if ecs settings is empty that means user is not signed in, don't show fallback notification in that case
                if (settings.tmaEcsSettings == null || settings.tmaEcsSettings.Count == 0)
                {
                    this.logger.LogInfo($"TeamsSettingsValidator.ValidateHasPrimaryAccount: Maybe no users are signed in. Hence not falling back");
                    // PossibleSignOut is chosen over PrimaryUserInvalid only when the ECS settings
                    // are also null or empty; with any ECS entry present a missing primary user is
                    // reported as an error.
                    validationResult = TeamsSettingsValidationResult.PossibleSignOut;
                }
                else
                {
                    this.logger.LogError($"TeamsSettingsValidator.ValidateHasPrimaryAccount: No primary user present");
                    validationResult = TeamsSettingsValidationResult.PrimaryUserInvalid;
                }
                return false;
            }

            return true;
        }

        private bool ValidateEcsSettingsPresent(TMASettingsConfig settings, ref TeamsSettingsValidationResult validationResult)
        {
            // This point is reached only after a valid primary account, so it catches settings
            // that name a primary user but hold no ECS entries at all.
            if (settings.tmaEcsSettings == null || settings.tmaEcsSettings.Count == 0)
            {
                this.logger.LogError($"TeamsSettingsValidator.ValidateEcsSettingsPresent: No ECS Settings present");
                validationResult = TeamsSettingsValidationResult.TmaEcsSettingsInvalid;
                return false;
            }

            return true;
        }

        private bool ValidateEcsSettingsPresentForPrimaryAccount(TMASettingsConfig settings, ref TeamsSettingsValidationResult validationResult)
        {
            // Indexing here relies on ValidateHasPrimaryAccount having confirmed that accounts[0]
            // exists with a non-empty oid.
            string primaryUserOid = settings.primaryUsers.accounts[0].oid;

            if (!settings.tmaEcsSettings.TryGetValue(primaryUserOid, out var primaryUserEcsSettings))
            {
                this.logger.LogError($"TeamsSettingsValidator.ValidateEcsSettingsPresentForPrimaryAccount: No settings available for primary user {primaryUserOid}");
                validationResult = TeamsSettingsValidationResult.PrimaryUserEcsSettingInvalid;
                return false;
            }

            // A key that is present but maps to null is reported with the same result as a missing
            // key.
            if (primaryUserEcsSettings == null)
            {
                this.logger.LogError($"TeamsSettingsValidator.ValidateEcsSettingsPresentForPrimaryAccount: Settings for {primaryUserOid} is null");
                validationResult = TeamsSettingsValidationResult.PrimaryUserEcsSettingInvalid;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only checks that at least one active account entry exists; the entries themselves are
        /// not inspected.
        /// </summary>
        private bool ValidateEcsSettingsHasDetails(TMASettingsConfig settings, ref TeamsSettingsValidationResult validationResult)
        {
            // Check if the settings has active user information
            if (settings.activeUsers == null || settings.activeUsers.accounts == null || settings.activeUsers.accounts.Count == 0)
            {
                this.logger.LogError($"TeamsSettingsValidator.ValidateEcsSettingsHasDetails: Active user details is null");
                validationResult = TeamsSettingsValidationResult.ActiveUsersInvalid;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the active teams client based on the value of defaultTeamsApp flag in app_switcher_settings.json
        /// </summary>
        private TeamsClientVersion ActiveTeamsClient(TMASettingsConfig settings, int? defaultTeamsApp)
        {
            this.logger.LogDebug($"TeamsSettingsValidator.ActiveTeamsClient: Entry");

            try
            {
                // Only a missing value is warned about here; range checking is left to
                // GetActiveTeamsClientFromAppSwitcherSettingsFile.
                if (defaultTeamsApp != null)
                {
                    return GetActiveTeamsClientFromAppSwitcherSettingsFile(defaultTeamsApp.Value);
                }
                else
                {
                    this.logger.LogWarn($"{nameof(TeamsSettingsValidator)}.{nameof(ActiveTeamsClient)}: app_switcher_settings file does not exist at path {FileLocationConstants.TMAAppSwitcherSettingsFilePath} or does not have value for defaultTeamsApp field. Verify that the file exists and it has 0 or 1 for defaultTeamsApp field");
                }
            }
            catch (Exception exception)
            {
                this.logger.LogError($"{nameof(TeamsSettingsValidator)}.{nameof(ActiveTeamsClient)}: Exception occurred while trying to determine current active teams client {(int)TeamsClientVersion.T1}", exception);
            }

            this.logger.LogDebug($"TeamsSettingsValidator.ActiveTeamsClient: Exit");

            // Reached when defaultTeamsApp is null or the lookup threw, so T1 is the default in
            // both cases.
            return TeamsClientVersion.T1;
        }

        private TeamsClientVersion GetActiveTeamsClientFromAppSwitcherSettingsFile(int activeTeamsVersion)
        {
            // Only 0 and 1 get past this test; any other value, such as -1 or 2, maps to T1 before
            // parsing.
            if(activeTeamsVersion < 0 || activeTeamsVersion >= 2)
            {
                return TeamsClientVersion.T1;
            }

            // Enum.TryParse on the numeric string converts "0" or "1" to the enum member with that
            // underlying value.
            if(Enum.TryParse(activeTeamsVersion.ToString(), out TeamsClientVersion activeClient))
            {
                return activeClient;
            }

            return TeamsClientVersion.T1;
        }
    }
}

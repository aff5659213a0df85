/*
 * Works out which Teams flavor is installed by probing each flavor's settings file, and maps a
 * flavor to its root folder. DiscoverTeamsFlavor checks the flavors in a fixed order through
 * IsFlavorInstalled and IsSettingsFilePresent, so a later hit replaces an earlier one. Emblem is
 * only chosen when its feature setting is on and AreEmblemSettingsValid accepts the TMA settings.
 * That check reads the TMA settings file and an optional app switcher file, and passes them to the
 * settings validator.
 */
using QuareFen.Core.Contracts.Interfaces;
using Newtonsoft.Json;
using OfficeSuite.Calendar.Meetings.Teams.Discovery;
using OfficeSuite.Calendar.Meetings.Teams.Discovery.Validation;
using OfficeSuite.Calendar.Meetings.Teams.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OfficeSuite.Calendar.Meetings.Teams.Services {
    internal class TeamsFlavorDiscoveryService : ITeamsFlavorDiscoveryService {
        private readonly IFileService fileService;
        private readonly ILogger logger;
        private readonly ITeamsSettingsValidator settingsValidator;
        private readonly IAppSettings appSettings;

        public TeamsFlavorDiscoveryService(IFileService fileService, ILogger logger, ITeamsSettingsValidator settingsValidator, IAppSettings appSettings) {
            // Only fileService gets a null check, which throws ArgumentNullException; the other
            // dependencies are stored as given.
            this.fileService = fileService ?? throw new System.ArgumentNullException(nameof(fileService));
            this.logger = logger;
            this.settingsValidator = settingsValidator;
            this.appSettings = appSettings;
        }

        public TeamsFlavor DiscoverTeamsFlavor() {
            logger.LogDebug($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: Entry");
            logger.LogInfo($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: Start discovering Teams Flavor");

            // Collects every flavor whose settings file exists, for logging and for the Emblem
            // check; the chosen flavor is tracked separately.
            var teamsFlavorsInstalled = new List<TeamsFlavor>();

            TeamsFlavor teamsFlavor = TeamsFlavor.Unknown;
            if (IsFlavorInstalled(TeamsFlavor.T1MSIX)) {
                teamsFlavor = TeamsFlavor.T1MSIX;
                teamsFlavorsInstalled.Add(TeamsFlavor.T1MSIX);
            }

            // T1 is checked after T1MSIX, so when both files exist the result is T1.
            if (IsFlavorInstalled(TeamsFlavor.T1)) {
                teamsFlavor = TeamsFlavor.T1;
                teamsFlavorsInstalled.Add(TeamsFlavor.T1);
            }

            if (IsFlavorInstalled(TeamsFlavor.Emblem)) {
                // The list holds only T1MSIX and T1 at this point, because Emblem is added after
                // the check. Example: T1 is installed and validation returns PossibleSignOut, so
                // Emblem is rejected and the result stays T1.
                if (appSettings.EnableEmblemSupport && AreEmblemSettingsValid(teamsFlavorsInstalled)) {

                    teamsFlavor = TeamsFlavor.Emblem;
                } else {
                    logger.LogInfo($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: Emblem flavor is invalid, attempting fallback.");
                }
                // Emblem is listed as installed even when it is rejected. If Emblem is the only
                // flavor found and it is rejected, the result stays Unknown and the exception
                // below is thrown.
                teamsFlavorsInstalled.Add(TeamsFlavor.Emblem);
            }

            // Callers get an exception, not Unknown, when no usable flavor was found.
            if (teamsFlavor == TeamsFlavor.Unknown) {
                logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: TeamsFlavor is unknown.");
                throw new System.Exception($"Could not find settings file for any of the teams flavor.");
            }
            logger.LogInfo($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: TeamsFlavors installed: {string.Join(", ", teamsFlavorsInstalled)}");
            logger.LogInfo($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(DiscoverTeamsFlavor)}: TeamsFlavor Discovered: {teamsFlavor}");
            return teamsFlavor;
        }

        /// <summary>
        /// Accepts None and the enum's default value outright. PossibleSignOut is accepted only
        /// when classic T1 is not installed, and every other result rejects Emblem.
        /// </summary>
        bool AreEmblemSettingsValid(IEnumerable<TeamsFlavor> installedTeamsFlavors) {
            var invalidReason = GetTMASettingsInvalidReason();
            bool isValid = false;
            if (invalidReason == TeamsSettingsValidationResult.None || invalidReason == default(TeamsSettingsValidationResult)) {
                isValid = true;
            } else if (invalidReason == TeamsSettingsValidationResult.PossibleSignOut) {
                isValid = !installedTeamsFlavors.Contains(TeamsFlavor.T1);
            }
            return isValid;
        }

        TeamsSettingsValidationResult GetTMASettingsInvalidReason() {
            logger.LogDebug($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: Entry");
            // The outer try turns any failure reading or parsing the TMA settings into a returned
            // Unknown, so discovery does not throw here.
            try {
                var tmaSettingsFile = new FileInfo(FileLocationConstants.TMASettingsFilePath);
                var tmaSettingsJson = fileService.ReadFromFile(tmaSettingsFile);
                TMASettingsConfig tmaSettingsConfig = JsonConvert.DeserializeObject<TMASettingsConfig>(tmaSettingsJson);

                // Stays null when the app switcher file is missing, unreadable or deserializes to
                // null, and the validator still runs.
                int? preferredTeamsVersion = null;
                // The inner try keeps a bad app switcher file from discarding an otherwise
                // readable TMA settings result.
                try {
                    var appSwitcherSettingsfile = new FileInfo(FileLocationConstants.TMAAppSwitcherSettingsFilePath);
                    if (fileService.DoesFileExist(appSwitcherSettingsfile)) {
                        var appswitcherSettingsJson = fileService.ReadFromFile(appSwitcherSettingsfile);
                        AppSwitcherSettings settings = JsonConvert.DeserializeObject<AppSwitcherSettings>(appswitcherSettingsJson);
                        if (settings != null) {
                            // The app switcher's defaultTeamsApp is passed to the validator as the
                            // preferred Teams version.
                            preferredTeamsVersion = settings.defaultTeamsApp;
                            logger.LogDebug($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: Read value {preferredTeamsVersion} from file {appSwitcherSettingsfile}");
                        }
                    } else {
                        logger.LogWarn($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: App switcher file not found at location {FileLocationConstants.TMAAppSwitcherSettingsFilePath}");
                    }
                } catch (Exception e) {
                    logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: Failed to load app_switcher_settings.json file. Errored with {e.GetType()}", e);
                }

                TeamsSettingsValidationResult invalidReason = settingsValidator.Validate(tmaSettingsConfig, preferredTeamsVersion, true);
                logger.LogInfo($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: InvalidReason: {invalidReason}");
                return invalidReason;
            } catch (Exception e) {
                logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTMASettingsInvalidReason)}: Failed to validate tma_settings.json file. Errored with {e.GetType()}", e);
                return TeamsSettingsValidationResult.Unknown;
            }
        }

        public string GetTeamsRootLocation(TeamsFlavor teamsFlavor) {
            logger.LogDebug($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTeamsRootLocation)}: Entry");

            // Unknown and any other unlisted value fall to the default branch and throw, so call
            // this only with a flavor returned by DiscoverTeamsFlavor.
            switch (teamsFlavor) {
                case TeamsFlavor.T1:
                    return FileLocationConstants.T1RootLocation;
                case TeamsFlavor.T1MSIX:
                    return FileLocationConstants.T1MSIXRootLocation;
                case TeamsFlavor.Emblem:
                    return FileLocationConstants.EmblemRootLocation;
                default:
                    logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(GetTeamsRootLocation)}: TeamsFlavor not determined: {teamsFlavor}");
                    throw new System.Exception("Teams Flavor not determined. Settings location not available");
            }
        }

        /// <summary>
        /// A flavor counts as installed when its settings file exists. Emblem uses the same TMA
        /// settings file that GetTMASettingsInvalidReason later reads.
        /// </summary>
        bool IsFlavorInstalled(TeamsFlavor flavor) {
            switch (flavor) {
                case TeamsFlavor.T1:
                    return IsSettingsFilePresent(FileLocationConstants.T1SettingsFilePath, TeamsFlavor.T1);
                case TeamsFlavor.T1MSIX:
                    return IsSettingsFilePresent(FileLocationConstants.T1MSIXSettingsFilePath, TeamsFlavor.T1MSIX);
                case TeamsFlavor.Emblem:
                    return IsSettingsFilePresent(FileLocationConstants.TMASettingsFilePath, TeamsFlavor.Emblem);
                default:
                    // DiscoverTeamsFlavor only passes the three listed flavors, so it never
                    // reaches this branch.
                    throw new System.Exception("Teams Flavor not determined. Settings location not available");
            }
        }

        bool IsSettingsFilePresent(string filePath, TeamsFlavor flavor) {
            bool isPresent = false;
            // Any exception from building the FileInfo or checking the file is logged and treated
            // as not present, so a bad path never stops discovery.
            try {
                var file = new FileInfo(filePath);
                isPresent = fileService.DoesFileExist(file);
            } catch (Exception e) {
                logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(IsSettingsFilePresent)}: isSettingFilePresent exception for {flavor}");
                logger.LogError($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(IsSettingsFilePresent)}: IsSettingsFilePresent");
                logger.LogError(e);
            }
            logger.LogDebug($"{nameof(TeamsFlavorDiscoveryService)}.{nameof(IsSettingsFilePresent)}: Is setting file at {filePath} present. {isPresent}");
            return isPresent;
        }
    };
}

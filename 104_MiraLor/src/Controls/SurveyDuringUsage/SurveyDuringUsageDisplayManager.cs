/*
 * Decides whether the usage survey should be shown, combining a configuration read once in the
 * constructor with counters and dates kept by the settings provider. ShouldShowSurvey first
 * applies any forced reset for a newer survey version. It then requires all of these: survey not
 * taken, survey enabled, close-click limit not hit, enough launches, enough days since first
 * launch and the close-click cooldown passed. UpdateSettings is what advances the launch counter
 * and stamps the first launch date here, so those two checks depend on it being called.
 */
using MiraLor.TagManager.Providers.SurveyDuringUsage;
using OfficeSuite.TagManager.SurveyDuringUsage;
using System;

namespace MiraLor.Controls.SurveyDuringUsage
{
    public class SurveyDuringUsageDisplayManager : ISurveyDuringUsageDisplayManager
    {
        private readonly ISurveyDuringUsageSettingsProvider settingsProvider;
        private readonly SurveyDuringUsageConfiguration configuration;

        public SurveyDuringUsageDisplayManager(ISurveyDuringUsageSettingsProvider settingsProvider,
            ISurveyDuringUsageConfigurationProvider configProvider)
        {
            this.settingsProvider = settingsProvider;
            // The configuration is fetched once, so later provider changes are not seen by this
            // instance.
            this.configuration = configProvider.GetSurveyDuringUsageConfig();
        }

        public bool ShouldShowSurvey(out string premiumLink, out string freeLink)
        {
            bool shouldShowDialog = false;
            premiumLink = string.Empty;
            freeLink = string.Empty;

            // Runs before the checks so that a forced newer version has already cleared
            // SurveyAlreadyTaken and CloseClickCount when they are tested.
            ResetCountersIfNeeded();

            if (settingsProvider.SurveyAlreadyTaken == false && configuration.IsEnabled == true &&
                CloseClickMaxCountReached() == false && ProductLaunchesThresholdReached() == true &&
                ProductInstalledForLongEnough() == true && CloseClickTimeoutReached() == true)
            {
                shouldShowDialog = true;
                premiumLink = configuration.SurveyPremiumLink;
                freeLink = configuration.SurveyFreeLink;
                // Storing the shown version stops ResetCountersIfNeeded from forcing this same
                // version again.
                settingsProvider.SurveyVersion = configuration.SurveyVersion;
            }

            return shouldShowDialog;
        }

        private void ResetCountersIfNeeded()
        {
            // LastCloseClickDateUtc is left as is, so after a forced reset the cooldown still
            // counts from the last dismissal.
            if (configuration.ForceSurvey == true && settingsProvider.SurveyVersion < configuration.SurveyVersion)
            {
                settingsProvider.SurveyAlreadyTaken = false;
                settingsProvider.CloseClickCount = 0;
                settingsProvider.SurveyVersion = configuration.SurveyVersion;
            }
        }

        private bool CloseClickMaxCountReached()
        {
            // Example: with a maximum of 3, two dismissals give 2 < 3, so the limit is not
            // reached; a third makes 3 and the survey stops showing.
            if (settingsProvider.CloseClickCount < configuration.MaxCloseClickCount)
            {
                return false;
            }

            return true;
        }

        private bool CloseClickTimeoutReached()
        {
            //If it's the first survey show don't check timeout
            if (settingsProvider.CloseClickCount == 0 && settingsProvider.LastCloseClickDateUtc == default)
            {
                return true;
            }

            //Timeout is in days
            var now = DateTime.UtcNow;
            var lastCloseClick = settingsProvider.LastCloseClickDateUtc;
            // The comparison is strict: with a 7-day timeout, exactly 7.0 days since the last
            // dismissal is not enough.
            if (now.Subtract(lastCloseClick).TotalDays > configuration.CloseClickTimeoutInDays)
            {
                return true;
            }

            return false;
        }

        public void UpdateSettings()
        {
            settingsProvider.ProductLaunches++;

            if (settingsProvider.FirstLaunchDateUtc == default)
            {
                settingsProvider.FirstLaunchDateUtc = DateTime.UtcNow;
            }
        }

        private bool ProductLaunchesThresholdReached()
        {
            return settingsProvider.ProductLaunches >= configuration.MinNumberOfLaunches;
        }

        private bool ProductInstalledForLongEnough()
        {
            DateTime now = DateTime.UtcNow;
            DateTime lastLaunch = settingsProvider.FirstLaunchDateUtc;

            // If FirstLaunchDateUtc was never set it is DateTime.MinValue, so the elapsed days are
            // very large and this check passes.
            return (now.Subtract(lastLaunch).TotalDays >= configuration.MinNumberOfDaysSinceFirstLaunch);
        }
    }
}

/*
 * Decides whether to show the rate-us prompt from a RateUsConfiguration and stored
 * IRateUsSettings. ShouldRateProduct first brings the stored survey version in line with the
 * configured one, and clears the launch count and last display when a newer survey appears. The
 * prompt is shown only when this survey version is unrated, enabled and applicable to the customer
 * type, enough launches have happened, and the configured delay has passed.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.AppMode;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.RateUs;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.RateService.TrustPilot
{
    public class TrustPilotRatingService : RateProductServiceBase
    {
        private readonly IRateUsConfigurationProvider rateUsConfigProvider;
        private readonly OfficeSuite.Settings.ISharedSettingsRepository settingsRepository;

        public TrustPilotRatingService(IRateUsConfigurationProvider rateUsConfigProvider, OfficeSuite.Settings.ISharedSettingsRepository settingsRepository, IApplicationMode applicationMode) : base(applicationMode)
        {
            this.rateUsConfigProvider = rateUsConfigProvider;
            this.settingsRepository = settingsRepository;
        }

        public override bool ShouldRateProduct()
        {
            RateUsConfiguration rateUsConfig = rateUsConfigProvider.GetRateUsConfig();
            // This must run before settings are read on the next line, so that any counters it
            // resets are the ones checked.
            RestartRateCountersIfNeeded(rateUsConfig);
            IRateUsSettings settings = settingsRepository.Read<IRateUsSettings>();

            if (settings.LastRatedSurveyVersion < rateUsConfig.SurveyVersion &&
                rateUsConfig.IsEnabled && 
                IsRateApplicableForCurrentUser(rateUsConfig.CustomerType) &&
                settings.ProductLaunches >= rateUsConfig.ProductLaunches)
            {
                // Example: with DelayInDays 7, a last display 3 days ago gives false. After a
                // reset, LastDisplay is DateTime's default, so the gap is huge and passes any
                // delay.
                if ((DateTime.UtcNow - settings.LastDisplay).TotalDays >= rateUsConfig.DelayInDays)
                {
                    return true;
                }
            }

            return false;
        }

        private void RestartRateCountersIfNeeded(RateUsConfiguration config)
        {
            IRateUsSettings settings = settingsRepository.Read<IRateUsSettings>();

            // Zero means no version is stored yet, so the configured version is adopted without
            // clearing counters.
            if (settings.CurrentSurveyVersion == 0)
            {
                settingsRepository.ReadWriteAtomic(settings =>
                {
                    // The value is checked again inside the atomic block because it may have
                    // changed since the read above.
                    if (settings.CurrentSurveyVersion != config.SurveyVersion)
                    {
                        settings.CurrentSurveyVersion = config.SurveyVersion;
                    }
                });
            }
            else if (settings.CurrentSurveyVersion < config.SurveyVersion)
            {
                // Example: stored 2 and config 3 clear the counters and store 3. A config version
                // lower than the stored one changes nothing.
                RestartRateCounters(config.SurveyVersion);
            }
        }

        private void RestartRateCounters(int surveyVersion)
        {
            settingsRepository.Write(settings =>
            {
                settings.CurrentSurveyVersion = surveyVersion;
                settings.ProductLaunches = 0;
                settings.LastDisplay = default;
            });
        }
    }
}

/*
 * Decides whether to ask for a store rating using configuration and stored counters. The
 * configuration and the current version are captured once at construction, when the first-launch
 * date and stored version also get their initial values. Each query may first reset the counters
 * if a configured forced version has been reached, then applies the rated, enabled, audience,
 * launch-count and delay checks in order.
 */
using MiraLor.Utils;
using MiraLor.AppMode;
using MiraLor.TagManager.Providers.RateUs;
using OfficeSuite.TagManager.RateUs;
using System;

namespace MiraLor.RateService
{
    public class StoreRateProductService : RateProductServiceBase
    {
        private readonly StoreRateUsConfiguration config;
        private readonly Version currentAppVersion;
        private readonly IRateProductSettingsProvider settingsProvider;

        public StoreRateProductService(IStoreRateUsConfigurationProvider configProvider, IRateProductSettingsProvider settingsProvider, IApplicationMode applicationMode)
            : base(applicationMode)
        {
            config = configProvider.GetStoreRateUsConfig();
            this.settingsProvider = settingsProvider;
            // Version.Parse throws if the reported application version is malformed.
            currentAppVersion = Version.Parse(ApplicationUtils.GetApplicationVersion());
            // Runs inside the base constructor, before the constructor body of any derived class
            // executes.
            Initialize();
        }

        public override bool ShouldRateProduct()
        {
            RestartRateCountersIfNeeded();

            if (settingsProvider.VersionAlreadyRated)
            {
                return false;
            }

            if (!config.IsEnabled)
            {
                return false;
            }

            if (!IsRateApplicableForCurrentUser(config.CustomerType))
            {
                return false;
            }

            if (settingsProvider.ProductLaunches < config.ProductLaunches)
            {
                return false;
            }

            if ((DateTime.UtcNow - settingsProvider.LastDisplay).TotalDays < config.DelayInDays)
            {
                return false;
            }

            return true;
        }

        private void RestartRateCountersIfNeeded()
        {
            // Version's < treats null as lower than any version, so a missing stored version
            // counts as older. With stored 1.2, forced 1.3 and current 1.4 the counters reset.
            // With current 1.2.9 the forced version is not yet reached and nothing happens.
            if (config.RateForcedVersion != null && settingsProvider.LastStoredVersion < config.RateForcedVersion && config.RateForcedVersion <= currentAppVersion)
            {
                // Recording the current version first stops the reset from repeating for the same
                // forced version.
                settingsProvider.LastStoredVersion = currentAppVersion;
                RestartRateCounters();
            }
        }

        /// <summary>
        /// Each assignment is a separate settings write.
        /// </summary>
        private void RestartRateCounters()
        {
            settingsProvider.VersionAlreadyRated = false;
            settingsProvider.ProductLaunches = 0;
            settingsProvider.LastDisplay = default;
        }

        private void Initialize()
        {
            // 0 is the stored default and means no first launch has been recorded yet; it is then
            // set to the current UTC ticks.
            if (settingsProvider.FirstLaunchDate == 0)
            {
                settingsProvider.FirstLaunchDate = DateTime.UtcNow.Ticks;
            }

            // A missing version is initialised to the current one, so no forced reset happens for
            // versions up to that.
            if (settingsProvider.LastStoredVersion == null)
            {
                settingsProvider.LastStoredVersion = currentAppVersion;
            }
        }
    }
}

/*
 * Adapts a GA4 analytics configuration source to the Google Analytics config interface: each
 * GetAnalyticsConfig call fetches the current configuration and copies its measurement ID and API
 * secret into a new GoogleAnalyticsConfiguration.
 */
using System;
using QuareFen.Configuration.Analytics;
using QuareFen.Constants.Analytics;
using OfficeSuite.TagManager.GoogleAnalytics;

namespace MiraLor.TagManager.Providers.GoogleAnalytics
{
    public class SideLoadingAnalyticsAdapter : IGoogleAnalyticsConfig
    {
        private readonly IAnalyticsConfigurationProvider analyticsConfigurationProvider;

        public SideLoadingAnalyticsAdapter(IAnalyticsConfigurationProvider analyticsConfigurationProvider)
        {
            this.analyticsConfigurationProvider = analyticsConfigurationProvider;
        }

        public GoogleAnalyticsConfiguration GetAnalyticsConfig()
        {
            GA4Configuration gaConfig = analyticsConfigurationProvider.GetConfiguration();
            return new GoogleAnalyticsConfiguration(gaConfig.MeasurementId, gaConfig.ApiSecret);
        }

        /// <summary>
        /// Declared to satisfy the interface; nothing in this class raises it.
        /// </summary>
        public event EventHandler Changed;
    }
}

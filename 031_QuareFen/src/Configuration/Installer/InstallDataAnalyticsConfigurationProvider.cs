/*
 * Picks the GA4 analytics configuration from GA4Configurations.GA4ConfigurationMap, keyed first by
 * nickname and then by environment. The environment comes from environmentContext unless the test
 * configuration turns on SendAnalyticsToTestProject. An environment with no entry falls back to
 * the entry for default(EnvironmentType).
 */
using QuareFen.Configuration.Analytics;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using System.Collections.Generic;

namespace QuareFen.Configuration.Installer
{
    public class InstallDataAnalyticsConfigurationProvider : IAnalyticsConfigurationProvider
    {
        private readonly IEnvironmentContext environmentContext;
        private readonly ILogger logger;
        private readonly ITestConfiguration testConfiguration;

        public InstallDataAnalyticsConfigurationProvider(IEnvironmentContext environmentContext, ILogger logger, ITestConfiguration testConfiguration)
        {
            this.environmentContext = environmentContext;
            this.logger = logger;
            this.testConfiguration = testConfiguration;
        }

        /// <summary>
        /// Always uses the "quarefen" entry. The test override takes priority over the detected
        /// environment.
        /// </summary>
        public GA4Configuration GetConfiguration()
        {
            IReadOnlyDictionary<EnvironmentType, GA4Configuration> ga4ConfigurationMapForNickname =
                GA4Configurations.GA4ConfigurationMap["quarefen"];
            // For example, when the flag reads true, the Test entry is used even on a machine
            // detected as another environment.
            EnvironmentType activeEnvironment = IsSendToTestEnabled() ? EnvironmentType.Test : environmentContext.GetEnvironment();

            if (!ga4ConfigurationMapForNickname.TryGetValue(activeEnvironment, out var configuration))
            {
                logger.LogError($"Could not find GA4 Configuration for environment {activeEnvironment} and nickname {"quarefen"}. Using default");
                // default(EnvironmentType) is the enum value 0. If that key is also absent, this
                // indexer throws KeyNotFoundException instead of returning.
                configuration = ga4ConfigurationMapForNickname[default(EnvironmentType)];
            }

            return configuration;
        }

        private bool IsSendToTestEnabled()
        {
            // A failed read and a value of false both count as disabled.
            return testConfiguration.TryReadValue<bool>("SendAnalyticsToTestProject", out var testSendToTestEnabled) && testSendToTestEnabled;
        }
    }
}

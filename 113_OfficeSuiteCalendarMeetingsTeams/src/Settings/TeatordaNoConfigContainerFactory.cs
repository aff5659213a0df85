/*
 * Picks which desktop-config container to build. TeatordaNoConfigContainerSafe reloads through the
 * one-second start and ten-second throttle of SynchronizedJSONFileContainer, while
 * TeatordaNoConfigContainer polls every minute. Both get the same defaults, path and stored
 * logger.
 */
namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using QuareFen.Core.Contracts.Interfaces;
    using System.Collections.Generic;

    internal sealed class TeatordaNoConfigContainerFactory : ITeatordaNoConfigContainerFactory
    {
        private readonly ILogger logger;

        public TeatordaNoConfigContainerFactory(ILogger logger)
        {
            this.logger = logger;
        }
        public ISettingContainer GetTeatordaNoConfigContainerFactory(IReadOnlyDictionary<Setting, SettingItem> defaultSettings, string path, bool useSafeDesktopConfigContainer)
        {
            if (useSafeDesktopConfigContainer)
            {
                return new TeatordaNoConfigContainerSafe(defaultSettings, path, logger);
            }
            else
            {
                return new TeatordaNoConfigContainer(defaultSettings, path, logger);
            }
        }
    }
}

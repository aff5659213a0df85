/*
 * Analytics configuration source with a Changed event for reading it again after updates.
 */
using OfficeSuite.TagManager.GoogleAnalytics;

namespace MiraLor.TagManager.Providers.GoogleAnalytics;

public interface IGoogleAnalyticsConfig : IChangeable
{
    GoogleAnalyticsConfiguration GetAnalyticsConfig();
}

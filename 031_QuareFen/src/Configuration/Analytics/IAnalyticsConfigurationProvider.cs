/*
 * Contract with one method that returns the analytics configuration as a GA4Configuration.
 */
using QuareFen.Constants.Analytics;

namespace QuareFen.Configuration.Analytics;

public interface IAnalyticsConfigurationProvider
{
    GA4Configuration GetConfiguration();
}

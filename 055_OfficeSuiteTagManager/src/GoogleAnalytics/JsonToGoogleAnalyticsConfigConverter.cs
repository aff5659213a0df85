/*
 * Passes the measurement ID and API secret from the JSON model, unchanged, into a new
 * GoogleAnalyticsConfiguration.
 */
namespace OfficeSuite.TagManager.GoogleAnalytics
{
    public class JsonToGoogleAnalyticsConfigConverter
    {
        public GoogleAnalyticsConfiguration Convert(GoogleAnalyticsJsonConfig config)
        {
            return new GoogleAnalyticsConfiguration(
                measurementId: config.MeasurementId,
                apiSecret: config.ApiSecret);
        }
    }
}

/*
 * Holds a measurement ID and an API secret as settable strings, stored exactly as the constructor
 * receives them.
 */
namespace OfficeSuite.TagManager.GoogleAnalytics;

public class GoogleAnalyticsConfiguration
{
    public GoogleAnalyticsConfiguration(string measurementId, string apiSecret)
    {
        MeasurementID = measurementId;
        ApiSecret = apiSecret;
    }

    public string MeasurementID { get; set; }

    public string ApiSecret { get; set; }
}

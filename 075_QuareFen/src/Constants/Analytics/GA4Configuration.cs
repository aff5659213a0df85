namespace QuareFen.Constants.Analytics
{
    /// <summary>
    /// One analytics (GA4) project: the measurement id and the API secret that events are sent with.
    /// </summary>
    public class GA4Configuration
    {
        public GA4Configuration(string measurementId, string apiSecret)
        {
            MeasurementId = measurementId;
            ApiSecret = apiSecret;
        }

        public string MeasurementId { get; }

        public string ApiSecret { get; }
    }
}

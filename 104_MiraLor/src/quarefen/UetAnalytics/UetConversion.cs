namespace QuareFen.UetAnalytics
{
    /// <summary>One purchase as the ad-tracking network records it: what was bought and for how much.</summary>
    public class UetConversion
    {
        public UetConversion(string eventAction, string eventCategory, string eventLabel, double revenue, string currency)
        {
            EventAction = eventAction;
            EventCategory = eventCategory;
            EventLabel = eventLabel;
            Revenue = revenue;
            Currency = currency;
        }

        public string EventAction { get; }

        public string EventCategory { get; }

        public string EventLabel { get; }

        public double Revenue { get; }

        public string Currency { get; }
    }
}

namespace QuareFen.Constants.Analytics
{
    /// <summary>
    /// The analytics defaults of one product, handed to its install data registries.
    /// </summary>
    public class DefaultAnalyticsConfiguration
    {
        public DefaultAnalyticsConfiguration(string productName)
        {
            ProductName = productName;
        }

        public string ProductName { get; }
    }
}

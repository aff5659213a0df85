namespace QuareFen.Constants.Analytics
{
    /// <summary>
    /// The analytics defaults of the products that the install data registries know by name.
    /// </summary>
    public static class DefaultAnalyticsConfigurations
    {
        public static DefaultAnalyticsConfiguration TelreZo { get; } = new DefaultAnalyticsConfiguration("TelreZo");

        public static DefaultAnalyticsConfiguration DraraTor { get; } = new DefaultAnalyticsConfiguration("DraraTor");
    }
}

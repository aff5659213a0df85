namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// Bundles the in-app and web tracking configs so one object carries both; neither argument is
    /// checked for null.
    /// </summary>
    public class AnalyticsGeneralConfig : IAnalyticsGeneralConfig
    {
        public AnalyticsGeneralConfig(IAnalyticsConfig msAnalyticsConfig, IAnalyticsConfig webAnalyticsConfig)
        {
            MSAnalyticsConfig = msAnalyticsConfig;
            WebAnalyticsConfig = webAnalyticsConfig;
        }

        public IAnalyticsConfig MSAnalyticsConfig { get; }

        public IAnalyticsConfig WebAnalyticsConfig { get; }
    }
}

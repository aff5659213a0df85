/*
 * Holds a pair of IMSAnalyticsConfig values, MSAnalyticsConfig and WebAnalyticsConfig, set once by
 * the constructor with no null check and read-only afterwards.
 */
namespace MiraLor.Utils.Analytics
{
    public class AnalyticsGeneralConfig : IAnalyticsGeneralConfig
    {
        public AnalyticsGeneralConfig(IMSAnalyticsConfig msAnalyticsConfig, IMSAnalyticsConfig webAnalyticsConfig)
        {
            MSAnalyticsConfig = msAnalyticsConfig;
            WebAnalyticsConfig = webAnalyticsConfig;
        }

        public IMSAnalyticsConfig MSAnalyticsConfig { get; }

        public IMSAnalyticsConfig WebAnalyticsConfig { get; }
    }
}

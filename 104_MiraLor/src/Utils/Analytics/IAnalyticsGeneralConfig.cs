namespace MiraLor.Utils.Analytics
{
    /// <summary>
    /// The two tracking properties of a program: the in-app one and the web one.
    /// </summary>
    public interface IAnalyticsGeneralConfig
    {
        IMSAnalyticsConfig MSAnalyticsConfig { get; }

        IMSAnalyticsConfig WebAnalyticsConfig { get; }
    }
}

/*
 * Supplies an analytics configuration with empty strings and analytics switched off.
 */
namespace MiraLor.Utils.Analytics
{
    public class NullMSAnalyticsConfig : IMSAnalyticsConfig
    {
        public string AccountId { get; } = string.Empty;

        public string ApplicationName { get; } = string.Empty;

        public bool AreAnalyticsEnabled { get; } = false;
    }
}

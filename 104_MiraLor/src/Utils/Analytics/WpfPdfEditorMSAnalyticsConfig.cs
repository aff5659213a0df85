/*
 * Provides fixed analytics settings: analytics on, an account identifier and the reported
 * application name.
 */
namespace MiraLor.Utils.Analytics
{
    public class WpfPdfEditorMSAnalyticsConfig : IMSAnalyticsConfig
    {
        public bool AreAnalyticsEnabled { get; } = true;

        public string AccountId { get; } = "YOUR_ANALYTICS_ACCOUNT_ID";

        public string ApplicationName { get; } = "PDF Extra WPF";
    }
}

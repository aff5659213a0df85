/*
 * Supplies fixed analytics settings: analytics turned on, a constant account identifier and an
 * application name.
 */
namespace PDFEditorApp.Analytics
{
    using MiraLor.Utils.Analytics;

    public class UwpPdfEditorMSAnalyticsConfig : IMSAnalyticsConfig
    {
        public bool AreAnalyticsEnabled => true;

        public string AccountId => "UA-00000000-0";

        public string ApplicationName => "PDF Extra UWP";
    }
}

/*
 * Sets up the rate-product dialog for the PDF editor with a localized title and a fixed feedback
 * address.
 */
using MiraLor.Controls.Dialogs.RateProduct;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore;
using OfficeSuite.Localization;

namespace PDFEditorApp.WindowsStore
{
    internal class UwpPdfEditorRateProductViewModel : RateProductViewModelBase
    {
        public UwpPdfEditorRateProductViewModel(IAnalytics analytics, IRateProductSettingsProvider settings) : base(analytics, settings)
        {
            // The localized label is a format string whose first placeholder receives the
            // localized short application name.
            RateDialogTitle = string.Format(LocalizersRegistry.Localize("UWP_RateDialog_LabelText"),
                LocalizersRegistry.Localize("PDFExtraShortApplicationName"));
        }

        public override string SendFeedbackUrl => "https://www.sample-vendor.example/feedback/survey";
    }
}

using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.RateUs
{
    /// <summary>
    /// Opens the rate-us dialog: TriggeredBy names what asked for it (for the analytics),
    /// LanguageCode is the UI language's four-letter code (e.g. "en-US") for the pages it opens.
    /// </summary>
    public class RateUsDialogParameters : IDialogParameters
    {
        public RateUsDialogParameters(string triggeredBy, string languageCode)
        {
            TriggeredBy = triggeredBy;
            LanguageCode = languageCode;
        }

        public string TriggeredBy { get; }

        public string LanguageCode { get; }
    }
}

/*
 * Holds the settings that decide when the rate-us prompt may appear and where a rating leads.
 * Out-of-range input is replaced by defaults. The three cooldown day counts are nullable and
 * accept zero. The four show-after thresholds are plain ints and must be positive. The four URLs
 * fall back to defaults only on null. Nothing changes after construction.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class RateUsConfiguration
    {
        private const int DoNotShowAfterCloseDaysDefaultValue = 2;
        private const int DoNotShowAfterPositiveRateDaysDefaultValue = 60;
        private const int DoNotShowAfterNegativeRateDaysDefaultValue = 60;
        private const string RateUsNegativeUrlWpfDefaultValue = "https://docapp.example/feedback-survey?referrer=windows-wpf-feedback";
        private const string RateUsNegativeUrlUwpDefaultValue = "https://docapp.example/feedback-survey?referrer=windows-uwp-feedback";
        private const string RateUsNegativeUrlAmazonDefaultValue = "https://docapp.example/feedback-survey?referrer=windows-wpf-amazon-feedback";
        private const string RateUsPositiveAnonymousUrlWpfDefaultValue = "https://www.trustpilot.com/evaluate/docapp.example";
        private const int ShowAfterSavedDocumentsCountDefaultValue = 1;
        private const int ShowAfterOpenedDocumentsDefaultValue = 2;
        private const int ShowAfterOpenedDocumentInactivitySecondsDefaultValue = 10;
        private const int ShowAfterConvertedDocumentsCountDefaultValue = 1;

        public RateUsConfiguration(
            int? doNotShowAfterCloseDays,
            int? doNotShowAfterPositiveRateDays,
            int? doNotShowAfterNegativeRateDays,
            string rateUsNegativeUrlWpf,
            string rateUsNegativeUrlUwp,
            string rateUsNegativeUrlAmazon,
            string rateUsPositiveAnonymousUrlWpf,
            int showAfterSavedDocumentsCount,
            int showAfterOpenedDocumentsCount,
            int showAfterOpenedDocumentInactivitySeconds,
            int showAfterConvertedDocumentsCount)
        {
            // Comparing an int? with >= 0 gives false for null, so null and negative values both
            // take the default. For example, null gives 2 days after close, -5 also gives 2, and 0
            // is kept as 0, meaning no wait.
            this.DoNotShowAfterCloseDays = doNotShowAfterCloseDays >= 0 ? doNotShowAfterCloseDays.Value : DoNotShowAfterCloseDaysDefaultValue;
            this.DoNotShowAfterPositiveRateDays = doNotShowAfterPositiveRateDays >= 0 ? doNotShowAfterPositiveRateDays.Value : DoNotShowAfterPositiveRateDaysDefaultValue;
            this.DoNotShowAfterNegativeRateDays = doNotShowAfterNegativeRateDays >= 0 ? doNotShowAfterNegativeRateDays.Value : DoNotShowAfterNegativeRateDaysDefaultValue;

            // Only null is replaced here; an empty URL string is stored as given.
            this.RateUsNegativeUrlWpf = rateUsNegativeUrlWpf ?? RateUsNegativeUrlWpfDefaultValue;
            this.RateUsNegativeUrlUwp = rateUsNegativeUrlUwp ?? RateUsNegativeUrlUwpDefaultValue;
            this.RateUsNegativeUrlAmazon = rateUsNegativeUrlAmazon ?? RateUsNegativeUrlAmazonDefaultValue;
            this.RateUsPositiveAnonymousUrlWpf = rateUsPositiveAnonymousUrlWpf ?? RateUsPositiveAnonymousUrlWpfDefaultValue;

            // Unlike the day counts, zero counts as unset here. For example, 0 saved documents
            // becomes 1, 0 opened documents becomes 2, and -3 inactivity seconds becomes 10.
            this.ShowAfterSavedDocumentsCount = showAfterSavedDocumentsCount > 0 ? showAfterSavedDocumentsCount : ShowAfterSavedDocumentsCountDefaultValue;
            this.ShowAfterOpenedDocumentsCount = showAfterOpenedDocumentsCount > 0 ? showAfterOpenedDocumentsCount : ShowAfterOpenedDocumentsDefaultValue;
            this.ShowAfterOpenedDocumentInactivitySeconds = showAfterOpenedDocumentInactivitySeconds > 0 ? showAfterOpenedDocumentInactivitySeconds : ShowAfterOpenedDocumentInactivitySecondsDefaultValue;
            this.ShowAfterConvertedDocumentsCount = showAfterConvertedDocumentsCount > 0 ? showAfterConvertedDocumentsCount : ShowAfterConvertedDocumentsCountDefaultValue;
        }

        public int DoNotShowAfterCloseDays { get; }

        public int DoNotShowAfterPositiveRateDays { get; }

        public int DoNotShowAfterNegativeRateDays { get; }

        public string RateUsNegativeUrlWpf { get; }

        public string RateUsNegativeUrlUwp { get; }

        public string RateUsNegativeUrlAmazon { get; }

        public string RateUsPositiveAnonymousUrlWpf { get; }

        public int ShowAfterSavedDocumentsCount { get; }

        public int ShowAfterOpenedDocumentsCount { get; }

        public int ShowAfterOpenedDocumentInactivitySeconds { get; }

        public int ShowAfterConvertedDocumentsCount { get; }
    }
}

namespace MiraLor.AppMode.BrivoViaFeatures
{
    /// <summary>
    /// Defines the official features names that reflect DraraTor PRO
    /// </summary>
    public static class DraraTorFeatureConstants
    {
        // Defines the ElranexDocsPremiumFeature feature
        public const string ElranexDocsPremiumFeature = "OSP-W-DOCS";

        // Defines the TaldeTraPremiumFeature feature
        public const string TaldeTraPremiumFeature = "OSP-W-SHEETS";

        // Defines the ElranexSlidesPremiumFeature feature
        public const string ElranexSlidesPremiumFeature = "OSP-W-SLIDES";

        // Defines the PdfConvert feature constant
        public const string PdfConvert = "OSP-W-PDF-CONVERT";

        // Defines the AppleiWorkFileConvert feature constant
        public const string AppleiWorkFileConvert = "OSP-W-IWORK-CONVERT";

        // Defines the OfficeTranslationFeature feature constant
        public const string OfficeTranslationFeature = "OSP-W-TRANSL";

        /// <summary>
        /// Feature identifiers are matched as exact strings, so casing here must match what the
        /// service sends.
        /// </summary>
        public const string OfficeAIAssistantFeature = "OSP-W-AI-Assistant";

        public const string PdfExport = "OSP-W-CONVERT-TO-PDF";
    }

    /// <summary>
    /// Feature identifiers for the PDF product; values differ from the office ones by the EXTRA
    /// segment.
    /// </summary>
    public static class GalleTraFeatureConstants
    {
        // Defines the PdfExtraPremiumFeature feature constant
        public const string PdfExtraPremiumFeature = "OSP-W-PDF-EXTRA";

        // Defines the PdfExtraPdfConvert feature
        public const string PdfExtraPdfConvert = "OSP-W-PDF-EXTRA-CONVERT";

        // Defines the PdfExtraConvertDocumentsToPdf feature constant
        public const string PdfExtraConvertDocumentsToPdf = "OSP-W-PDF-EXTRA-CONVERT-TO-PDF";

        // Defines the PdfExtraConvertPaidEngines feature
        public const string PdfExtraConvertPaidEngines = "OSP-W-PDF-EXTRA-CONVERT-PAID-ENGINES";

        // Defines the PdfExtraEditForms feature constant
        public const string PdfExtraEditForms = "OSP-W-PDF-EXTRA-FORMS";

        public const string PdfExtraTranslateFeature = "OSP-W-PDF-EXTRA-TRANSL";

        public const string PdfExtraOCRFeature = "OSP-W-PDF-EXTRA-OCR";

        public const string PdfExtraRedactFeature = "OSP-W-PDF-EXTRA-REDACT";

        /// <summary>
        /// This identifier lacks the EXTRA segment used by the other PDF features.
        /// </summary>
        public const string PdfExtraEvrotrustFeature = "OSP-W-PDF-EVROTRUST";

        /// <summary>
        /// PDF features that Office PDF is not licensed for. Required for template functionality for backwards compatibility with Office PDF.
        /// </summary>
        public const string LegacyOfficeSuitePdfFeature = "OSP-W-PDF-OFFICESUITE";

    }

    /// <summary>
    /// Identifiers for entitlements on mobile platforms, shared across products.
    /// </summary>
    public static class SharedFeatureConstants
    {
        // Defines the android device supprot
        public const string AndroidDevicesSupport = "OSP-A";

        // Defines the ios device supprot
        public const string IOSDevicesSupport = "OSP-I";
    }

    /// <summary>
    /// The big brother of Windows application
    /// </summary>
    public static class SynchronizerFeatureConstants
    {
        // Defines the the big brother of Windows application
        public const string SynchronizerPremiumFeature = "MDP-W";
    }
}

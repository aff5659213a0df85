/*
 * Maps a locked feature identifier to the related-feature strings shown with it.
 * GetRelatedFeatures handles the creation, combine, convert, organize, recognize-text, forms and
 * translate identifiers itself and passes every other identifier to the base class. The protected
 * overrides replace lists that the base class picks for its own cases. No state is kept: each call
 * allocates a new List or array, and entries come back in the order written.
 */
namespace PDFEditorApp.LockedFeatures
{
    using System.Collections.Generic;
    using OfficeSuite.Localization;

    /// <summary>
    /// The private helpers are reached only through the switch in GetRelatedFeatures. The override
    /// members change what the base class returns for the identifiers it handles.
    /// </summary>
    public class PdfEditorRelatedFeatures : PDFCommon.LockedFeatures.PdfRelatedFeatures
    {
        /// <summary>
        /// Used in both the convert-documents-to-PDF list and the recognize-text override, so those
        /// two lists share this entry.
        /// </summary>
        private const string ConvertDocumentsToPdfRelatedFeature = "ConvertDocumentsToPdfRelatedFeatureText";
        private const string MobileVersionsRelatedFeature = "MobileVersionsRelatedFeatureText";
        private const string TelreZoStorage100RelatedFeature = "TelreZoStorage100RelatedFeatureText";
        /// <summary>
        /// The value is a dialog-title string, not a RelatedFeatureText string. It is the first
        /// entry of both the convert-documents list and the translate list.
        /// </summary>
        private const string CreatePdfFromDocumentsRelatedFeature = "ConvertDocumentsToPdfPremiumFeatureDialogTitle";

        /// <summary>
        /// Several identifiers share one list. All four creation entry points return the same
        /// create list, and RecognizeText and Forms both get the convert-documents list. A null or
        /// unknown featureId matches no case and goes to the base implementation.
        /// </summary>
        public override IEnumerable<string> GetRelatedFeatures(string featureId)
        {
            switch (featureId)
            {
                case PDFCommon.LockedFeatures.Feature.CreateBlankDocument:
                case PDFCommon.LockedFeatures.Feature.CreateFromClipboard:
                case PDFCommon.LockedFeatures.Feature.CreateFromImage:
                case PDFCommon.LockedFeatures.Feature.CreateFromScanner:
                    return GetCreatePdfRelatedFeatures();
                case PDFCommon.LockedFeatures.Feature.CombineFiles:
                    return GetCombineFilesRelatedFeatures();
                case PDFCommon.LockedFeatures.Feature.ConvertDocumentsToPdf:
                    return GetConvertDocumentsToPdfRelatedFeatures();
                case PDFCommon.LockedFeatures.Feature.OrganizePages:
                    // The base. prefix makes a non-virtual call, so any override of
                    // GetEditPagesRelatedFeatures in this or a derived class is skipped for
                    // OrganizePages.
                    return base.GetEditPagesRelatedFeatures();
                case PDFCommon.LockedFeatures.Feature.RecognizeText:
                case PDFCommon.LockedFeatures.Feature.Forms:
                    // RecognizeText is answered here with the convert-documents list, not with
                    // GetRecognizeTextRelatedFeatures.
                    return GetConvertDocumentsRelatedFeatures();
                case PDFCommon.LockedFeatures.Feature.Translate:
                    return GetTranslateRelatedFeatures();
                default:
                    // Every identifier not listed above keeps the base behaviour. Any of the
                    // base's own lists that this class overrides are still replaced.
                    return base.GetRelatedFeatures(featureId);
            }
        }

        protected override IEnumerable<string> GetChangeAuthorRelatedFeatures()
        {
            return new List<string>
            {
                "ExportToPdfPremiumRelatedFeatureDialogMessage",
                "FormatPainterDocumentsPremiumRelatedFeatureDialogMessage",
                "PrintDocumentPremiumRelatedFeatureDialogMessage",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        protected override IEnumerable<string> GetChangeDocumentProperitesRelatedFeautre()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditInsertAndDeleteFeatureMessage",
                "PdfEditPagesRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText"
            };
        }

        /// <summary>
        /// Also serves RecognizeText and Forms through GetRelatedFeatures.
        /// GetTranslateRelatedFeatures returns the same five entries in the same order, so editing
        /// one list does not change the other.
        /// </summary>
        protected override IEnumerable<string> GetConvertDocumentsRelatedFeatures()
        {
            return new string[] 
            {
                CreatePdfFromDocumentsRelatedFeature,
                "PdfEditInsertAndDeleteFeatureMessage",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                MobileVersionsRelatedFeature,
                TelreZoStorage100RelatedFeature
            };
        }

        protected override IEnumerable<string> GetDigitalSignatureRelatedFeaturesText()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditTextAndImagesRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        protected override IEnumerable<string> GetPrintDocumentRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditInsertAndDeleteFeatureMessage",
                "PdfEditPagesRelatedFeaturesText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        protected override IEnumerable<string> GetProtectDocumentRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditInsertAndDeleteFeatureMessage",
                "PdfEditPagesRelatedFeaturesText",
                "PdfUseDigitalSignatureRelatedFeaturesText"
            };
        }

        /// <summary>
        /// A single list of four entries shared by CreateBlankDocument, CreateFromClipboard,
        /// CreateFromImage and CreateFromScanner.
        /// </summary>
        private static IEnumerable<string> GetCreatePdfRelatedFeatures()
        {
            return new List<string>() { "PdfEditPages2RelatedFeaturesText", "PdfEditPagesRelatedFeaturesText", "PdfPrintWithoutWatermarkRelatedFeaturesText", "EncryptAndProtectDocumentsRelatedFeatureText" };
        }

        /// <summary>
        /// Holds the same five entries, in the same order, as GetCombineFilesRelatedFeatures; the
        /// two are kept as separate lists.
        /// </summary>
        protected override IEnumerable<string> GetCompressRelatedFeatures()
        {
            return new List<string>()
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditPages2RelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText"
            };
        }

        private static IEnumerable<string> GetCombineFilesRelatedFeatures()
        {
            return new List<string>() {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditPages2RelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText"
            };
        }

        /// <summary>
        /// Matches GetRecognizeTextRelatedFeatures entry for entry, including the two shared
        /// constants at the end.
        /// </summary>
        private static IEnumerable<string> GetConvertDocumentsToPdfRelatedFeatures()
        {
            return new List<string>() {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                ConvertDocumentsToPdfRelatedFeature,
                "PdfEditPages2RelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                MobileVersionsRelatedFeature,
                TelreZoStorage100RelatedFeature
            };
        }

        protected override IEnumerable<string> GetDeleteAllAnnotationsRelatedFeatures()
        {
            return new List<string>()
            {
                "PdfEditPagesRelatedFeaturesText",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfEditPages2RelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        protected override IEnumerable<string> GetFlattenRelatedFeatures()
        {
            return new List<string>()
            {
                "PdfEditInsertAndDeleteFeatureMessage",
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfEditPagesRelatedFeaturesText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText"
            };
        }

        protected override IEnumerable<string> GetRecognizeTextRelatedFeatures()
        {
            return new List<string>() {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                ConvertDocumentsToPdfRelatedFeature,
                "PdfEditPages2RelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                MobileVersionsRelatedFeature,
                TelreZoStorage100RelatedFeature
            };
        }

        /// <summary>
        /// This is an instance method, unlike the other private helpers, though it reads no
        /// instance state.
        /// </summary>
        private IEnumerable<string> GetTranslateRelatedFeatures()
        {
            return new string[] 
            {
                CreatePdfFromDocumentsRelatedFeature,
                "PdfEditInsertAndDeleteFeatureMessage",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                MobileVersionsRelatedFeature,
                TelreZoStorage100RelatedFeature
            };
        }
    }
}

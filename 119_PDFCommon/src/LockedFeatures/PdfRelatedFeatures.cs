/*
 * Maps a premium feature id to an ordered list of related-feature text keys. GetRelatedFeatures
 * switches on the id and groups aliases that share a list. It then either calls an abstract method
 * a subclass supplies or builds one of the fixed lists defined here. Each fixed list is a new List
 * on every call, so callers may keep or change it without affecting later calls. An id with no
 * case throws ArgumentException.
 */
using MiraLor.LockedFeatures;
using System;
using System.Collections.Generic;

namespace PDFCommon.LockedFeatures
{
    public abstract class PdfRelatedFeatures : CommonRelatedFeatures
    {
        /// <summary>
        /// Entry keys reused across the fixed lists; subclasses can also use the protected ones to
        /// build their own lists.
        /// </summary>
        protected const string ConvertPdfRelatedFeatureMsgKey = "ConvertPdfPremiumRelatedFeatureDialogMessage";
        protected const string PdfPrintWithoutWatermarkRelatedFeaturesText = "PdfPrintWithoutWatermarkRelatedFeaturesText";
        protected const string PdfEditTextAndImagesRelatedFeaturesText = "PdfEditTextAndImagesRelatedFeaturesText";
        protected const string PdfEditPagesRelatedFeaturesText = "PdfEditPagesRelatedFeaturesText";
        protected const string PdfEditPages2RelatedFeaturesText = "PdfEditPages2RelatedFeaturesText";
        protected const string PdfUseDigitalSignatureRelatedFeaturesText = "PdfUseDigitalSignatureRelatedFeaturesText";
        protected const string EditInsertAndDeleteFeatureMsg = "PdfEditInsertAndDeleteFeatureMessage";
        /// <summary>
        /// Appears only in the attachments list.
        /// </summary>
        private const string AttachmentsEditFeature = "AttachmentsEditPremiumFeature";
        private const string ReorderPDFpagesPremiumFeature = "PdfEditPagesRelatedFeaturesText";

        /// <summary>
        /// Each concrete subclass implements all ten of these; the switch below calls them directly
        /// for their features.
        /// </summary>
        protected abstract IEnumerable<string> GetChangeAuthorRelatedFeatures();

        protected abstract IEnumerable<string> GetProtectDocumentRelatedFeatures();

        protected abstract IEnumerable<string> GetPrintDocumentRelatedFeatures();

        protected abstract IEnumerable<string> GetChangeDocumentProperitesRelatedFeautre();

        protected abstract IEnumerable<string> GetConvertDocumentsRelatedFeatures();

        protected abstract IEnumerable<string> GetDigitalSignatureRelatedFeaturesText();

        protected abstract IEnumerable<string> GetCompressRelatedFeatures();

        protected abstract IEnumerable<string> GetDeleteAllAnnotationsRelatedFeatures();

        protected abstract IEnumerable<string> GetFlattenRelatedFeatures();

        protected abstract IEnumerable<string> GetRecognizeTextRelatedFeatures();

        public override IEnumerable<string> GetRelatedFeatures(string featureId)
        {
            // Matching is exact and case-sensitive: "Export to PowerPoint" uses a lowercase "to"
            // while the other exports use "To".
            switch (featureId)
            {
                case "Sign Document":
                case "Clear Document Signature":
                    return GetDigitalSignatureRelatedFeaturesText();
                case "Quick Sign":
                    return GetQuickSignRelatedFeatures();
                case "Edit Pages":
                    return GetEditPagesRelatedFeatures();
                case "Export To Word":
                case "Export To ePub":
                case "Export to PowerPoint":
                case "Export To Excel":
                // Export To Format, Edit Link, Cross-platform and TelreZo have cases here, though
                // PdfLockedFeatures registers none of them.
                case "Export To Format":
                    return GetConvertDocumentsRelatedFeatures();
                case "Edit Image":
                case "Edit Text":
                case "Edit Link":
                case "Edit PDF":
                    return GetEditTextAndImagesRelatedFeatures();
                case "Change Author":
                    return GetChangeAuthorRelatedFeatures();
                case "Change Document Properties":
                    return GetChangeDocumentProperitesRelatedFeautre();
                case "Protect Document":
                    return GetProtectDocumentRelatedFeatures();
                case "RemoveWatermark":
                case "Print":
                    return GetPrintDocumentRelatedFeatures();
                case "Insert Online Picture":
                    return GetInsertOnlinePictureRelatedFeatures();
                // Bookmarks returns the Protect Document list, not a bookmark-specific one.
                case "Bookmarks":
                    return GetProtectDocumentRelatedFeatures();
                case "Cross-platform":
                case "TelreZo":
                    return GetDriveStorageRelatedFeatures();
                case "Attachments":
                    return GetAttachmentsRelatedFeatures();
                case "Compress":
                    return GetCompressRelatedFeatures();
                case "Delete All Annotations":
                    return GetDeleteAllAnnotationsRelatedFeatures();
                case "Flatten":
                    return GetFlattenRelatedFeatures();
                case "RecognizeText":
                    return GetRecognizeTextRelatedFeatures();
                // Any unmatched id, including null, lands here and throws, so adding a feature
                // requires adding its case first.
                default:
                    throw new ArgumentException("Not supported feature");
            }
        }

        /// <summary>
        /// Same as the edit-text list, with the insert-and-delete entry added before the edit-pages
        /// entry.
        /// </summary>
        IEnumerable<string> GetInsertOnlinePictureRelatedFeatures()
        {
            return new List<string>
            {
                ConvertPdfRelatedFeatureMsgKey,
                PdfPrintWithoutWatermarkRelatedFeaturesText,
                EditInsertAndDeleteFeatureMsg,
                PdfEditPagesRelatedFeaturesText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                PdfUseDigitalSignatureRelatedFeaturesText
            };
        }

        /// <summary>
        /// Shared by Edit Image, Edit Text, Edit Link and Edit PDF; it leaves out the
        /// edit-text-and-images entry itself.
        /// </summary>
        IEnumerable<string> GetEditTextAndImagesRelatedFeatures()
        {
            return new List<string>
            {
                ConvertPdfRelatedFeatureMsgKey,
                PdfPrintWithoutWatermarkRelatedFeaturesText,
                PdfEditPagesRelatedFeaturesText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                PdfUseDigitalSignatureRelatedFeaturesText
            };
        }

        /// <summary>
        /// Protected so subclasses can reuse it; it differs from the edit-text list only in using
        /// the second edit-pages key.
        /// </summary>
        protected IEnumerable<string> GetEditPagesRelatedFeatures()
        {
            return new List<string>
            {
                ConvertPdfRelatedFeatureMsgKey,
                PdfPrintWithoutWatermarkRelatedFeaturesText,
                PdfEditPages2RelatedFeaturesText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                PdfUseDigitalSignatureRelatedFeaturesText
            };
        }

        /// <summary>
        /// Returned for Cross-platform and TelreZo; it names the print entry by a literal key
        /// rather than the print-without-watermark constant.
        /// </summary>
        IEnumerable<string> GetDriveStorageRelatedFeatures()
        {
            return new List<string>
            {
                ConvertPdfRelatedFeatureMsgKey,
                PdfEditTextAndImagesRelatedFeaturesText,
                PdfUseDigitalSignatureRelatedFeaturesText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PrintDocumentPremiumRelatedFeatureDialogMessage"
            };
        }

        /// <summary>
        /// The attachments-edit key appears only here; the expand-drive-storage key appears here
        /// and in the Quick Sign list.
        /// </summary>
        IEnumerable<string> GetAttachmentsRelatedFeatures()
        {
            return new List<string>
            {
                ConvertPdfRelatedFeatureMsgKey,
                AttachmentsEditFeature,
                PdfUseDigitalSignatureRelatedFeaturesText,
                PdfEditPagesRelatedFeaturesText,
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        /// <summary>
        /// Unlike the other fixed lists, this one has no digital-signature entry and starts with
        /// the encrypt-and-protect key.
        /// </summary>
        private IEnumerable<string> GetQuickSignRelatedFeatures()
        {
            return new List<string>
            {
                "EncryptAndProtectDocumentsRelatedFeatureText",
                PdfPrintWithoutWatermarkRelatedFeaturesText,
                PdfEditTextAndImagesRelatedFeaturesText,
                ConvertPdfRelatedFeatureMsgKey,
                "ExpandDriveStorageRelatedFeatureText"
            };
        }
    }
}

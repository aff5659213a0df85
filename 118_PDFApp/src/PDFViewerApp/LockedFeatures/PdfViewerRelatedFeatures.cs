/*
 * Lists, for each premium feature the viewer locks, the localization keys of the other premium
 * features shown alongside it, and each override builds a new list per call. Several lists leave
 * out the feature they belong to. For example, the print list has no watermark-free print key, the
 * convert list has no convert key, the signature list has no signature key, and the protect list
 * has no encrypt key.
 */
using System.Collections.Generic;
using PDFCommon.LockedFeatures;

namespace PDFViewerApp.LockedFeatures
{
    public class PdfViewerRelatedFeatures : PdfRelatedFeatures
    {
        /// <summary>
        /// This is the only list that uses the print-document dialog message instead of the
        /// watermark-free print text.
        /// </summary>
        protected override IEnumerable<string> GetChangeAuthorRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "PrintDocumentPremiumRelatedFeatureDialogMessage",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText",
            };
        }

        /// <summary>
        /// It holds the same five keys as the change-author list, in a different order, except that
        /// watermark-free printing replaces the print-document message.
        /// </summary>
        protected override IEnumerable<string> GetChangeDocumentProperitesRelatedFeautre()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText",
            };
        }

        /// <summary>
        /// The convert key is omitted, leaving four entries.
        /// </summary>
        protected override IEnumerable<string> GetConvertDocumentsRelatedFeatures()
        {
            return new List<string>
            {
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        /// <summary>
        /// The digital-signature key is omitted, leaving four entries.
        /// </summary>
        protected override IEnumerable<string> GetDigitalSignatureRelatedFeaturesText()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        /// <summary>
        /// The watermark-free print key is omitted, while the convert, encrypt, signature and
        /// storage keys remain.
        /// </summary>
        protected override IEnumerable<string> GetPrintDocumentRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText",
            };
        }
        
        /// <summary>
        /// The encrypt-and-protect key is omitted, leaving four entries.
        /// </summary>
        protected override IEnumerable<string> GetProtectDocumentRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText",
            };
        }

        /// <summary>
        /// Compress, delete-all-annotations and flatten return identical lists, all without the
        /// drive-storage key.
        /// </summary>
        protected override IEnumerable<string> GetCompressRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
            };
        }

        /// <summary>
        /// Same four keys, in the same order, as the compress list.
        /// </summary>
        protected override IEnumerable<string> GetDeleteAllAnnotationsRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
            };
        }

        /// <summary>
        /// Same four keys, in the same order, as the compress list.
        /// </summary>
        protected override IEnumerable<string> GetFlattenRelatedFeatures()
        {
            return new List<string>
            {
                "ConvertPdfPremiumRelatedFeatureDialogMessage",
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
            };
        }

        /// <summary>
        /// Recognize-text returns the same keys, in the same order, as the convert list, so the
        /// convert key is absent here too.
        /// </summary>
        protected override IEnumerable<string> GetRecognizeTextRelatedFeatures()
        {
            return new List<string>
            {
                "PdfPrintWithoutWatermarkRelatedFeaturesText",
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PdfUseDigitalSignatureRelatedFeaturesText",
                "ExpandDriveStorageRelatedFeatureText",
            };
        }
    }
}

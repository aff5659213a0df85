/*
 * Supplies the fixed, ordered list of feature rows for the premium comparison table, building a
 * new list on each call. Each row has a localization key and two flags: whether the feature is
 * free and whether it is part of Premium. A row can also carry the keys of its detail lines. Only
 * the first row is free, the first four rows are in Premium, and the last four have both flags
 * false.
 */
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using PDFEditorApp.Dialogs.MultiplePlans.Features;

namespace PDFEditorApp.WindowsStore.GoPremium
{
    internal class UwpPdfEditorGeneralPremiumFeatures : IGeneralPremiumFeatures
    {
        public IEnumerable<FeatureViewModel> GetFeatures()
        {
            List<FeatureViewModel> features = new List<FeatureViewModel>();

            features.Add(new PdfExtraFeatureViewModel("ReadAndAnnotateFeature", isFree: true, isInPremium: true, infoKeys: new[]
            {
                "ReadAndAnnotateFeatureInfo1",
                "ReadAndAnnotateFeatureInfo2",
                "ReadAndAnnotateFeatureInfo3",
                "ReadAndAnnotateFeatureInfo4"
            }));
            features.Add(new PdfExtraFeatureViewModel("EditAndCreateFeature", isFree: false, isInPremium: true, infoKeys: new[]
            {
                "EditAndCreateFeatureInfo1",
                "EditAndCreateFeatureInfo2",
                "EditAndCreateFeatureInfo3",
                "EditAndCreateFeatureInfo4"
            }));
            features.Add(new PdfExtraFeatureViewModel("CombineAndOrganizeFeature", isFree: false, isInPremium: true, infoKeys: new[]
            {
                "CombineAndOrganizeFeatureInfo1",
                "CombineAndOrganizeFeatureInfo2"
            }));
            // Info keys do not have to share the row's prefix; this row mixes keys from the
            // convert, sign and encrypt texts.
            features.Add(new PdfExtraFeatureViewModel("SignCompressProtectFeature", isFree: false, isInPremium: true, infoKeys: new[]
            {
                "ConvertCompressProtectFeatureInfo2",
                "QuickSignFeatureInfo",
                "ConvertCompressProtectFeatureInfo4",
                "EncryptAndProtectFeatureInfo"
            }));
            features.Add(new PdfExtraFeatureViewModel("ConvertPdfFeature", isFree: false, isInPremium: false, infoKeys: new[]
            {
                "ConvertPdfToFormatsFeatureInfo",
                "ConvertPdfFromOfficeFeatureInfo",
                "ConvertImagesToPdfFeatureInfo",
                "RecognizeTextFeatureInfo"
            }));
            // These two rows have no detail keys and pass null instead.
            features.Add(new PdfExtraFeatureViewModel("CreateAndEditFormsFeature", isFree: false, isInPremium: false, null));
            features.Add(new PdfExtraFeatureViewModel("MobileAndroidIosVersionFeature", isFree: false, isInPremium: false, null));
            // This row passes three label keys as separate arguments instead of an info-key array.
            features.Add(new PdfExtraFeatureViewModel("TelreZoCloudFeature", isFree: false, isInPremium: false, "TelreZoBackupFeatureFreeLabel", "TelreZoBackupFeaturePremiumLabel", "TelreZoBackupFeatureUltimateLabel"));

            return features;
        }
    }
}

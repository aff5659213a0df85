/*
 * Builds the fixed, ordered list of eight feature entries for the premium feature listing. Each
 * entry gets a title key, two boolean flags, and either an array of detail keys or null when it
 * has no details. The last entry instead receives three separate label keys. A new list is created
 * on every call, so a caller that modifies the returned list does not affect later calls.
 */
using MiraLor.Controls.Dialogs.GoPremium.Features;
using PDFEditorApp.Dialogs.MultiplePlans.Features;
using System.Collections.Generic;
using WinbackState = MiraLor.Controls.Dialogs.WinBack.WinbackState;

namespace PDFEditorApp.GoPremium
{
    class PdfEditorGeneralPremiumFeatures : IGeneralPremiumFeatures
    {
        #region Implementation of IGeneralPremiumFeatures

        public IEnumerable<FeatureViewModel> GetFeatures()
        {
            var features = new List<FeatureViewModel>();
            
            // Only this first entry has the first flag set. Entries two to four set only the
            // second flag, and the remaining four set neither.
            features.Add(new PdfExtraFeatureViewModel("ReadAndAnnotateFeature", true, true, new[] 
            { 
                "ReadAndAnnotateFeatureInfo1",
                "ReadAndAnnotateFeatureInfo2",
                "ReadAndAnnotateFeatureInfo3",
                "ReadAndAnnotateFeatureInfo4"
            }));

            features.Add(new PdfExtraFeatureViewModel("EditAndCreateFeature", false, true, new[] 
            {
                "EditAndCreateFeatureInfo1",
                "EditAndCreateFeatureInfo2",
                "EditAndCreateFeatureInfo3",
                "EditAndCreateFeatureInfo4",
            }));

            features.Add(new PdfExtraFeatureViewModel("CombineAndOrganizeFeature", false, true, new[] 
            {
                "CombineAndOrganizeFeatureInfo1",
                "CombineAndOrganizeFeatureInfo2",
            }));

            // This entry reuses detail keys named after other features, such as QuickSign and
            // EncryptAndProtect. Renaming those keys changes what this entry shows.
            features.Add(new PdfExtraFeatureViewModel("SignCompressProtectFeature", false, true, new[] 
            {
                "ConvertCompressProtectFeatureInfo2",
                "QuickSignFeatureInfo",
                "ConvertCompressProtectFeatureInfo4",
                "EncryptAndProtectFeatureInfo",
            }));

            features.Add(new PdfExtraFeatureViewModel("ConvertPdfFeature", false, false, new[] 
            {
                "ConvertPdfToFormatsFeatureInfo",
                "ConvertPdfFromOfficeFeatureInfo",
                "ConvertImagesToPdfFeatureInfo",
                "RecognizeTextFeatureInfo",
            }));

            // Null is passed as the detail array for the entries that list no sub-items.
            features.Add(new PdfExtraFeatureViewModel("CreateAndEditFormsFeature", false, false, null));

            features.Add(new PdfExtraFeatureViewModel("MobileAndroidIosVersionFeature", false, false, null));

            // Uses a constructor overload that takes three label keys, named Free, Premium and
            // Ultimate, instead of a detail array.
            features.Add(new PdfExtraFeatureViewModel("TelreZoCloudFeature", false, false, "TelreZoBackupFeatureFreeLabel", "TelreZoBackupFeaturePremiumLabel", "TelreZoBackupFeatureUltimateLabel"));

            return features;
        }

        #endregion
    }
}

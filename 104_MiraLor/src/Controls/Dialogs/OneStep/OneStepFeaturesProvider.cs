/*
 * Builds the feature rows for the one-step purchase dialog and turns them into per-plan support
 * cells. GetWpfOneStepFeatures and GetUwpOneStepFeatures assemble fixed lists from the private
 * factory methods. A caller then passes such a list, together with one plan's FeaturesResult, to
 * GetPlanFeatures. That method maps each row by its FeatureType to an InfoFeature, ImageFeature,
 * OS-support or separator cell. Image rows are decided by looking up their feature keys in the
 * plan's feature dictionary, where only the value "yes" counts. Several factories share the two
 * key arrays.
 */
using MiraLor.AppMode.Purchases;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using OfficeSuite;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Data;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public class OneStepFeaturesProvider
    {
        /// <summary>
        /// Key set for the premium rows: a plan supports them if either key is "yes" in its
        /// features. The second entry is read from OneOffPremiumFeatures when the provider instance
        /// is constructed.
        /// </summary>
        private readonly string[] primaryPremiumFeatures = new[] { "OSP-W", OneOffPremiumFeatures.CurrentOneOffFeature };
        /// <summary>
        /// Key set for the PDF Extra license row, checked the same way as the premium keys.
        /// </summary>
        private readonly string[] primaryPdfExtraPremiumFeatures = new[] { "OSP-W-PDF-EXTRA" };

        /// <summary>
        /// Both variants return ten entries, with a separator after each row. Both start with the
        /// free row and end with convert formats and cloud storage. When offerPdfBundle is true,
        /// the premium and PDF Extra license rows take the place of the complete-office-pack and
        /// multi-device rows.
        /// </summary>
        public IEnumerable<FeatureViewModel> GetWpfOneStepFeatures(bool offerPdfBundle)
        {
            return offerPdfBundle
                ? new List<FeatureViewModel>
                {
                    CreateOfficeSuiteFreeFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateWpfOfficeSuitePremiumFeature(),
                    new SeparatorFeatureViewModel(),
                    CreatePdfExtraLicenseFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateConvertFormatsFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateWpfCloudStorageFeature(),
                    new SeparatorFeatureViewModel()
                }
                : new List<FeatureViewModel>
                {
                    CreateOfficeSuiteFreeFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateWpfCompleteOfficePackFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateWpfMultiDeviceFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateConvertFormatsFeature(),
                    new SeparatorFeatureViewModel(),
                    CreateWpfCloudStorageFeature(),
                    new SeparatorFeatureViewModel()
                };
        }

        /// <summary>
        /// The UWP layout has nine rows and no separators. Only the second row depends on
        /// isViewMode.
        /// </summary>
        public IEnumerable<FeatureViewModel> GetUwpOneStepFeatures(bool isViewMode)
        {
            return new List<FeatureViewModel>
            {
                CreatePremiumOfficeSuiteFeature(),
                CreateEditingFeature(isViewMode),
                CreateConvertPdfFeature(),
                CreateUwpCloudStorageFeature(),
                CreateEditFeature(),
                CreateAdvancedSpreadsheetFeature(),
                CreateSlidesFeature(),
                CreatePaperlessFeature(),
                CreateMailFeature()
            };
        }

        /// <summary>
        /// Produces exactly one cell per input row, in the same order, so the result lines up with
        /// oneStepFeatures by position. A row of any type not handled below adds null. Info,
        /// UwpOSSupport and WpfOSSupport rows read featuresResult directly. Image rows also accept
        /// a null featuresResult and then report the feature as unsupported.
        /// </summary>
        public IEnumerable<FeatureSupport> GetPlanFeatures(
            IEnumerable<FeatureViewModel> oneStepFeatures,
            FeaturesResult featuresResult, bool isBestSeller)
        {
            var features = new List<FeatureSupport>();

            foreach (var osFeature in oneStepFeatures)
            {
                FeatureSupport feature = null;

                if (osFeature.FeatureType == OneStepFeatureType.Info)
                {
                    // Info cells show the plan's storage size as a KB string and carry the
                    // isBestSeller flag.
                    feature = new InfoFeature(featuresResult.StorageSize.ToKBytesString(), isBestSeller);
                }
                else if (osFeature.FeatureType == OneStepFeatureType.UwpOSSupport)
                {
                    // A platform counts as supported when the plan allows at least one device of
                    // that kind; for example, Desktop 2 and Mobile 0 gives UwpOsFeature(true,
                    // false).
                    bool isWindowsSupported = featuresResult.NumDevices.Desktop > 0;
                    bool isMobileSupported = featuresResult.NumDevices.Mobile > 0;

                    feature = new UwpOsFeature(isWindowsSupported, isMobileSupported);
                }
                else if (osFeature.FeatureType == OneStepFeatureType.Image)
                {
                    // Free rows are ticked for every plan without consulting featuresResult.
                    if (osFeature.IsFree)
                    {
                        feature = new ImageFeature(true);
                    }
                    else
                    {
                        // Paid rows are ticked if any of their keys is "yes". For example, convert
                        // formats with {"OSP-W-PDF-CONVERT": "yes"} is supported even when the
                        // iWork key is absent.
                        feature = new ImageFeature(featuresResult is not null && IsFeatureSupported(featuresResult.Features, osFeature.MSCFeatures));
                    }
                }
                else if (osFeature.FeatureType == OneStepFeatureType.Separator)
                {
                    feature = new SeparatorFeature();
                }
                else if (osFeature.FeatureType == OneStepFeatureType.WpfOSSupport)
                {
                    // Unlike the UWP cell, the WPF cell is a single flag that needs both
                    // platforms, so Desktop 2 and Mobile 0 gives false.
                    bool isWindowsSupported = featuresResult.NumDevices.Desktop > 0;
                    bool isMobileSupported = featuresResult.NumDevices.Mobile > 0;

                    feature = new WpfOsFeature(isWindowsSupported && isMobileSupported);
                }

                features.Add(feature);
            }

            return features;
        }

        /// <summary>
        /// This Info row has no feature keys because GetPlanFeatures fills its cell from the
        /// storage size instead.
        /// </summary>
        private OneStepFeatureViewModel CreateWpfCloudStorageFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepWpfDialogCloudStorageFeature",
                Enumerable.Empty<string>(),
                OneStepFeatureType.Info,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogCloudStorageFeatureDescription" });
        }

        /// <summary>
        /// A plan supports this row when either conversion key is "yes".
        /// </summary>
        private OneStepFeatureViewModel CreateConvertFormatsFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogConvertFormatsFeature",
                new[] { "OSP-W-IWORK-CONVERT", "OSP-W-PDF-CONVERT" },
                OneStepFeatureType.Image,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogConvertFormatsFeatureDescription" });
        }

        /// <summary>
        /// Uses the PDF Extra key array rather than the premium keys.
        /// </summary>
        private OneStepFeatureViewModel CreatePdfExtraLicenseFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogPdfExtraLicense",
                primaryPdfExtraPremiumFeatures,
                OneStepFeatureType.Image,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogPdfExtraLicenseDescription" });
        }

        /// <summary>
        /// Shares keys and info text with the complete-office-pack row; only the description key
        /// differs.
        /// </summary>
        private OneStepFeatureViewModel CreateWpfOfficeSuitePremiumFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogOfficeSuitePremiumFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogPremiumAccess" });
        }

        private OneStepFeatureViewModel CreateWpfCompleteOfficePackFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogCompleteOfficePackFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogPremiumAccess" });
        }

        /// <summary>
        /// Passes null feature keys. GetPlanFeatures never reads MSCFeatures for WpfOSSupport rows,
        /// so the null is not enumerated there.
        /// </summary>
        private OneStepFeatureViewModel CreateWpfMultiDeviceFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogMultiDeviceFeature",
                null,
                OneStepFeatureType.WpfOSSupport,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogMultiDeviceDescription" });
        }

        /// <summary>
        /// Marked free, so GetPlanFeatures ticks this row for every plan without checking keys.
        /// </summary>
        private OneStepFeatureViewModel CreateOfficeSuiteFreeFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogOfficeSuiteFreeFeature",
                true,
                Enumerable.Empty<string>(),
                OneStepFeatureType.Image,
                Module.MSGODialogOneStep,
                new List<string> { "OneStepDialogMajorDocumentEditing" });
        }

        /// <summary>
        /// These UWP rows use the base FeatureViewModel and carry no module or info keys.
        /// </summary>
        private FeatureViewModel CreateConvertPdfFeature()
        {
            return new FeatureViewModel(
                     "OneStepDialogConvertPdfFeature",
                     false,
                     new[] { "OSP-W-PDF-CONVERT" },
                     OneStepFeatureType.Image);
        }

        /// <summary>
        /// This Info row is filled from the storage size, so it needs no keys.
        /// </summary>
        private FeatureViewModel CreateUwpCloudStorageFeature()
        {
            return new FeatureViewModel(
                     "OneStepDialogCloudStorageFeature",
                     false,
                     Enumerable.Empty<string>(),
                     OneStepFeatureType.Info);
        }

        /// <summary>
        /// Feeds the UwpOSSupport branch, which sets per-platform flags from the device counts.
        /// </summary>
        private FeatureViewModel CreatePremiumOfficeSuiteFeature()
        {
            return new FeatureViewModel(
                "OneStepDialogPremiumOfficeSuiteFeature",
                false,
                Enumerable.Empty<string>(),
                OneStepFeatureType.UwpOSSupport);
        }

        /// <summary>
        /// Uses the two-argument base constructor; isViewMode changes only the description key.
        /// </summary>
        private FeatureViewModel CreateEditingFeature(bool isViewMode)
        {
            return isViewMode
                ? new FeatureViewModel(
                        "OneStepDialogMajorDocumentFormats",
                        true)
                : new FeatureViewModel(
                        "OneStepDialogBasicEditingFeature",
                        true);
        }

        /// <summary>
        /// The mail, edit, slides, spreadsheet and paperless rows share the premium keys and differ
        /// only in their module and their four info keys.
        /// </summary>
        private OneStepFeatureViewModel CreateMailFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogUseMailFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.CoDocsMail,
                new List<string>
                {
                    "MailSyncAccountsFeature", "MailCustomSignatureFeature", "MailImportOrganizeFeature", "MailTranslateSpellCheckFeature"
                });
        }

        private OneStepFeatureViewModel CreateEditFeature()
        {
            return new OneStepFeatureViewModel(
                "OfficeSuitePersonalPromoFeature1",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.CoDocsEdit,
                new List<string>
                {
                    "DocumentsPrintAndExportFeature",
                    "DocumentsThemesFeature",
                    "DocumentsColumnTablesFeature",
                    "DocumentsFormatPainterFeature"
                });
        }

        private OneStepFeatureViewModel CreateSlidesFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogSlidesFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.CoDocsSlides,
                new List<string>
                {
                    "DocumentsPrintAndExportFeature", "SlidesThemesAnimationsFeature", "SlidesAudioVideoFeature",
                    "SlidesPresenterViewFeature"
                });
        }

        private OneStepFeatureViewModel CreateAdvancedSpreadsheetFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogAdvancesSpreadsheetsFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.CoDocsSheets,
                new List<string>
                {
                    "DocumentsPrintAndExportFeature", "SheetsFiltersFeature", "SheetsPivotsFeature",
                    "SheetsConditionalFormattingFeature"
                });
        }

        private OneStepFeatureViewModel CreatePaperlessFeature()
        {
            return new OneStepFeatureViewModel(
                "OneStepDialogPaperlessFeature",
                primaryPremiumFeatures,
                OneStepFeatureType.Image,
                Module.CoDocsPdfEditor,
                new List<string>
                {
                    "PdfPrintWithoutWatermarkRelatedFeaturesText", "PdfSignCommentDrawFeature", "PdfCompressFeature", "PdfProtectFeature"
                });
        }

        /// <summary>
        /// True if any key is supported; an empty key list gives false.
        /// </summary>
        private bool IsFeatureSupported(Dictionary<string, string> features, IEnumerable<string> featuresKeys)
        {
            return featuresKeys.Any(feat => IsFeatureSupported(features, feat));
        }

        private bool IsFeatureSupported(Dictionary<string, string> features, string feature)
        {
            // A missing key counts as unsupported, and the value must equal "yes" exactly, so
            // "Yes" or "true" fail.
            return features.TryGetValue(feature, out var featureValue) && featureValue == "yes";
        }
    }
}

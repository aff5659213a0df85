/*
 * Maps a feature ID to the list of related-feature keys to show alongside that feature. IDs are
 * matched exactly in one switch. Several IDs share a list builder, and three builders return the
 * online-picture list. Each call builds a new List, so a caller can change what it gets without
 * affecting later calls. An unknown ID throws ArgumentException instead of returning an empty
 * list.
 */
using MiraLor.LockedFeatures;
using System.Collections.Generic;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelRelatedFeatures : CommonRelatedFeatures
    {
        /// <summary>
        /// Keys reused across several lists; the encrypt-and-protect, print-and-export and
        /// expand-storage keys are instead written inline as literals wherever they appear.
        /// </summary>
        private const string GroupUngroupRelatedFeatureText = "SheetsGroupUngroupRelatedFeatureText";
        private const string UseFormatPainterRelatedFeatureText = "SheetsUseFormatPainterRelatedFeatureText";
        private const string ApplyConditionalFormattingRelatedFeatureText = "ConditionalFormattingPremiumRelatedFeatureDialogMessage";
        private const string ConditionalFormattingAndValidationRelatedFeatureText = "SheetsConditionalFormatingAndValidationRelatedFeatureText";
        private const string AddSubtotalsRelatedFeatureText = "SheetsAddSubtotalsRelatedFeatureText";
        private const string UseSubtotalsAndFiltersFeatureText = "SheetsUseSubtotalsAndFiltersRelatedFeatureText";
        private const string DataValidationRelatedFeatureText = "SheetsDataValidationRelatedFeatureText";
        private const string InsertTableWithFiltersRelatedFeatureText = "InsertTableWithFiltersRelatedFeatureText";

        /// <summary>
        /// Switching on a string compares ordinally, so "filter" or "Filter " does not match
        /// "Filter" and falls through to the default case.
        /// </summary>
        public override IEnumerable<string> GetRelatedFeatures(string featureId)
        {
            switch (featureId)
            {
                // Example: "Validate Circle Data" and "Data Validation" both get the six-key
                // data-validation list, which begins with the apply-conditional-formatting key.
                case "Data Validation":
                case "Validate Circle Data":
                    return GetDataValidationRelatedFeatures();
                case "Group Data":
                case "Ungroup Data":
                case "Group/Ungroup Data":
                    return GetDataGroupingRelatedFeatures();
                case "Data Subtotal":
                    return GetSubtotalsRelatedFeatures();
                case "Highlight Cell Rules":
                case "Manage Rules":
                case "Top Bottom Average Rules":
                case "Custom Formula":
                case "Clear Rules":
                    return GetConditionalFormattingRelatedFeatures();
                case "Format Painter":
                    return GetFormatPainterRelatedFeatures();
                case "Filter":
                    return GetFilteringRelatedFeatures();
                case "Protect Document":
                    return GetProtectDocumentRelatedFeatures();
                // RemoveWatermark and Print share a list, so both get the expand-storage key in
                // place of print-and-export.
                case "RemoveWatermark":
                case "Print":
                    return GetPrintDocumentRelatedFeatures();
                case "Insert Online Picture":
                    return GetInsertOnlinePictureRelatedFeatures();
                case "Change Author":
                    return GetChangeAuthorRelatedFeatures();
                case "Define Names":
                    return GetDefineNamesRelatedFeatures();
                // Insert Table and Move or Copy Sheet both end up with the online-picture list
                // through GetInsertTableNamesRelatedFeatures.
                case "Insert Table":
                case "Move or Copy Sheet":
                    return GetInsertTableNamesRelatedFeatures();
                case "Export To PDF":
                case "Cross-platform":
                case "Convert From PDF":
                case "TelreZo":
                    return GetExportToPdfRelatedFeatures();
                case "Insert Pivot Table":
                    return GetInsertPivotTableRelatedFeatures();
                case "Threaded Comment":
                    return GetThreadedCommentsRelatedFeatures();
                case "Translate":
                    return GetTranslateRelatedFeatures();
                // Any ID not listed above, null included, ends here.
                default:
                    throw new System.ArgumentException("Not supported feature");
            }
        }

        /// <summary>
        /// Pivot-table list: it begins with the insert-table-with-filters key and uses the combined
        /// formatting-and-validation key. The threaded-comments builder produces the same six keys
        /// in the same order.
        /// </summary>
        private IEnumerable<string> GetInsertPivotTableRelatedFeatures()
        {
            return new List<string>
            {
                InsertTableWithFiltersRelatedFeatureText,
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Has no data-validation key and uses the separate apply-conditional-formatting key
        /// instead of the combined formatting-and-validation one.
        /// </summary>
        private IEnumerable<string> GetDataValidationRelatedFeatures()
        {
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Grouping list: it has no group/ungroup key and lists conditional formatting and data
        /// validation as two separate keys.
        /// </summary>
        private IEnumerable<string> GetDataGroupingRelatedFeatures()
        {
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                DataValidationRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Built on its own, yet it holds the same six keys in the same order as the online-picture
        /// list, so changing one does not change the other.
        /// </summary>
        private IEnumerable<string> GetSubtotalsRelatedFeatures()
        {
            return new List<string>
            {
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Shared by all five conditional-formatting IDs; it has the data-validation key but no
        /// conditional-formatting key.
        /// </summary>
        private IEnumerable<string> GetConditionalFormattingRelatedFeatures()
        {
            return new List<string>
            {
                DataValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Format-painter list: six keys, none of them the format-painter key.
        /// </summary>
        private IEnumerable<string> GetFormatPainterRelatedFeatures()
        {
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                DataValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Filter list: only five keys, with add-subtotals instead of the subtotals-and-filters key
        /// and no print-and-export entry.
        /// </summary>
        private IEnumerable<string> GetFilteringRelatedFeatures()
        {
            return new List<string>
            {
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                AddSubtotalsRelatedFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText
            };
        }

        /// <summary>
        /// Protect list: it has no encrypt-and-protect entry; it holds the four separate feature
        /// keys plus format painter and print-and-export.
        /// </summary>
        private IEnumerable<string> GetProtectDocumentRelatedFeatures()
        {
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                DataValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Uses the add-subtotals key for subtotals and ends with the expand-storage key rather
        /// than print-and-export.
        /// </summary>
        private IEnumerable<string> GetPrintDocumentRelatedFeatures()
        {
            return new List<string>
            {
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                AddSubtotalsRelatedFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        /// <summary>
        /// Base list for three builders below, so a change here also changes what Change Author,
        /// Define Names, Insert Table and Move or Copy Sheet return.
        /// </summary>
        private IEnumerable<string> GetInsertOnlinePictureRelatedFeatures()
        {
            return new List<string>
            {
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        private IEnumerable<string> GetChangeAuthorRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        private IEnumerable<string> GetInsertTableNamesRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        private IEnumerable<string> GetDefineNamesRelatedFeatures()
        {
            return GetInsertOnlinePictureRelatedFeatures();
        }

        /// <summary>
        /// Shared by Export To PDF, Cross-platform, Convert From PDF and TelreZo. It has no
        /// print-and-export entry.
        /// </summary>
        private IEnumerable<string> GetExportToPdfRelatedFeatures()
        {
            // Six keys: the four separate feature keys, then encrypt-and-protect and format
            // painter.
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                DataValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText
            };
        }

        private IEnumerable<string> GetThreadedCommentsRelatedFeatures()
        {
            return new List<string>
            {
                InsertTableWithFiltersRelatedFeatureText,
                ConditionalFormattingAndValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText,
                "PrintAndExportRelatedFeatureText"
            };
        }

        /// <summary>
        /// Same six keys in the same order as the export list, built as a separate list.
        /// </summary>
        private IEnumerable<string> GetTranslateRelatedFeatures()
        {
            return new List<string>
            {
                ApplyConditionalFormattingRelatedFeatureText,
                DataValidationRelatedFeatureText,
                GroupUngroupRelatedFeatureText,
                UseSubtotalsAndFiltersFeatureText,
                "EncryptAndProtectDocumentsRelatedFeatureText",
                UseFormatPainterRelatedFeatureText
            };
        }
    }
}

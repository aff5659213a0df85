/*
 * Supplies the spreadsheet's numbered tips of the day. Each tip is a factory that builds a
 * TipOfTheDayViewModel for one feature along with that feature's related-feature list. The
 * related-feature source is injected and required. It is queried only when a factory is invoked,
 * not when the dictionary is built.
 */
using System;
using System.Collections.Generic;
using MiraLor.LockedFeatures;
using MiraLor.Controls.Dialogs.TipOfTheDay;

namespace Spreadsheet.LockedFeatures
{
    public class ExcelTipsOfTheDay : TipsOfTheDaysBase
    {
        private readonly IRelatedFeatures relatedFeatures;

        public ExcelTipsOfTheDay(IRelatedFeatures relatedFeatures)
        {
            // Null is rejected at construction, so the factories never dereference a missing
            // source later.
            this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
        }

        /// <summary>
        /// Each read of Tips builds a new dictionary with keys 1 to 13 and new lambdas, and a read
        /// does not call the related-features source.
        /// </summary>
        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips
        {
            get
            {
                // Each entry passes the same feature ID twice: as the fourth argument and to
                // GetRelatedFeatures. These IDs must be labels the source accepts, and
                // ExcelRelatedFeatures accepts all thirteen. For example, tip 2 ("Convert From
                // PDF") gets the six-key export list, as do tips 3 and 5. Every tip passes false
                // as the last argument.
                return new Dictionary<int, Func<TipOfTheDayViewModel>>
                {
                    {1, () => new TipOfTheDayViewModel(
                        "SheetsFilters",
                        "FiltersPremiumFeatureDialogTitle",
                        "FilteringTipOfTheDay",
                        "Filter", relatedFeatures.GetRelatedFeatures("Filter"), false)},
                    {2, () => new TipOfTheDayViewModel(
                        "SheetsExport",
                        "ConvertPdfToExcelDialogTitle",
                        "SheetsConvertFromPdfTipOfTheDay",
                        "Convert From PDF", relatedFeatures.GetRelatedFeatures("Convert From PDF"), false)},
                    {3, () => new TipOfTheDayViewModel(
                        "DriveStorage",
                        "DriveStorageFeatureDialogTitle",
                        "DriveStorageTipOfTheDay",
                        "TelreZo", relatedFeatures.GetRelatedFeatures("TelreZo"), false)},
                    {4, () => new TipOfTheDayViewModel(
                        "SheetsTable",
                        "InsertTablePremiumFeatureDialogTitle",
                        "InsertTableTipOfTheDay",
                        "Insert Table", relatedFeatures.GetRelatedFeatures("Insert Table"), false)},
                    {5, () => new TipOfTheDayViewModel(
                        "MobileDevices",
                        "MobileDevicesFeatureDialogTitle",
                        "MobileDevicesTipOfTheDay",
                        "Cross-platform", relatedFeatures.GetRelatedFeatures("Cross-platform"), false)},
                    {6, () => new TipOfTheDayViewModel(
                        "SheetsProtect",
                        "ProtectDocumentPremiumFeatureDialogTitle",
                        "ProtectDocumentTipOfTheDay",
                        "Protect Document", relatedFeatures.GetRelatedFeatures("Protect Document"), false)},
                    {7, () => new TipOfTheDayViewModel(
                        "SheetsFormatPainter",
                        "SheetsFormatPainterPremiumFeatureDialogTitle",
                        "FormatPainterTipOfTheDay",
                        "Format Painter", relatedFeatures.GetRelatedFeatures("Format Painter"), false)},
                    {8, () => new TipOfTheDayViewModel(
                        "SheetsGroup",
                        "GroupUngroupPremiumFeatureDialogTitle",
                        "GroupDataTipOfTheDay",
                        "Group/Ungroup Data", relatedFeatures.GetRelatedFeatures("Group/Ungroup Data"), false)},
                    {9, () => new TipOfTheDayViewModel(
                        "SheetsDataValidation",
                        "DataValidationPremiumFeatureDialogTitle",
                        "ValidateCircleDataTipOfTheDay",
                        "Validate Circle Data", relatedFeatures.GetRelatedFeatures("Validate Circle Data"), false)},
                    {10, () => new TipOfTheDayViewModel(
                        "SheetsOnlinePicture",
                        "InsertOnlinePicturePremiumFeatureDialogTitle",
                        "InsertOnlinePictureTipOfTheDay",
                        "Insert Online Picture", relatedFeatures.GetRelatedFeatures("Insert Online Picture"), false)},
                    {11, () => new TipOfTheDayViewModel(
                        "SheetsNames",
                        "DefineNamePremiumFeatureDialogTitle",
                        "DefineNamesTipOfTheDay",
                        "Define Names", relatedFeatures.GetRelatedFeatures("Define Names"), false)},
                    {12, () => new TipOfTheDayViewModel(
                        "SheetsPivotTable",
                        "InsertPivotTablePremiumFeatureDialogTitle",
                        "InsertPivotTableTipOfTheDay",
                        "Insert Pivot Table", relatedFeatures.GetRelatedFeatures("Insert Pivot Table"), false)},
                    {13, () => new TipOfTheDayViewModel(
                        "SheetsThreadedComments",
                        "ThreadedCommentsPremiumFeatureDialogTitleNew",
                        "ThreadedCommentsPremiumFeatureDialogMessage",
                        "Threaded Comment", relatedFeatures.GetRelatedFeatures("Threaded Comment"), false)}
                };
            }
        }
    }
}

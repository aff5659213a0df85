/*
 * Supplies the spreadsheet's locked features to LockedFeaturesBase. When RegisterFeatures runs, it
 * passes each feature name to AddFeature along with a title key, a message key and an image name.
 * The fifth argument is the list that the injected IRelatedFeatures returns for that name. Many
 * features share one key set, so several commands receive the same texts and image. The Print and
 * Export To PDF entries also pass the shared ContinueWithWatermark string and continueOnCancel:
 * true, which the other entries omit.
 */
using System;

namespace Spreadsheet.LockedFeatures
{
    /// <summary>
    /// Represents a source for premium features information for excel premium features
    /// </summary>
    public class ExcelLockedFeatures : MiraLor.LockedFeatures.LockedFeaturesBase
    {
        #region Constants: element keys

        /// <summary>
        /// Keys come in groups of title key, message key and image name per feature. One group can
        /// be passed for several feature names in RegisterFeatures; the Data Validation group, for
        /// example, serves both Data Validation and Validate Circle Data.
        /// </summary>
        private const string DataValidationTitleKey = "DataValidationPremiumFeatureDialogTitle";
        private const string DataValidationMsgKey = "DataValidationPremiumFeatureDialogMessage";
        private const string DataValidationImageSource = "SheetsDataValidation";

        private const string GroupUngroupTitleKey = "GroupUngroupPremiumFeatureDialogTitle";
        private const string GroupUngroupMsgKey = "GroupUngroupPremiumFeatureDialogMessage";
        private const string GroupUngroupImageSource = "SheetsGroup";

        private const string SubtotalsTitleKey = "SubtotalsPremiumFeatureDialogTitle";
        private const string SubtotalsMsgKey = "SubtotalsPremiumFeatureDialogMessage";
        private const string SubtotalsImageSource = "SheetsSubtotals";

        /// <summary>
        /// This group is passed for five feature names, Highlight Cell Rules through Manage Rules,
        /// so changing any of these three values changes all five entries.
        /// </summary>
        private const string ConditionalFormattingTitleKey = "ConditionalFormattingPremiumFeatureDialogTitle";
        private const string ConditionalFormattingMsgKey = "ConditionalFormattingPremiumFeatureDialogMessage";
        private const string ConditionalFormattingImageSource = "SheetsConditionalFormatting";

        private const string FormatPainterTitleKey = "SheetsFormatPainterPremiumFeatureDialogTitle";
        private const string FormatPainterMsgKey = "SheetsFormatPainterPremiumFeatureDialogMessage";
        private const string FormatPainterImageSource = "SheetsFormatPainter";
       
        private const string FilteringTitleKey = "FiltersPremiumFeatureDialogTitle";
        private const string FilteringMsgKey = "FiltersPremiumFeatureDialogMessage";
        private const string FilteringImageSource = "SheetsFilters";
        
        /// <summary>
        /// The Protect, Print, Insert Online Picture, Change Author and Apple iWork entries keep
        /// only their image name as a constant. Their title and message keys are written as
        /// literals inside RegisterFeatures.
        /// </summary>
        private const string ProtectImageSource = "SheetsProtect";
        
        private const string PrintImageSource = "SheetsPrintWatermark";
        
        private const string InsertOnlinePictureImageSource = "SheetsOnlinePicture";

        private const string ChangeAuthorImageSource = "SheetsChangeAuthor";

        private const string DefineNamesTitleKey = "DefineNamePremiumFeatureDialogTitle";
        private const string DefineNamesMsgKey = "DefineNamePremiumFeatureDialogMessage";
        private const string DefineNamesImageSource = "SheetsNames";

        private const string InsertTableTitleKey = "InsertTablePremiumFeatureDialogTitle";
        private const string InsertTableMsgKey = "InsertTablePremiumFeatureDialogMessage";
        private const string InsertTableImageSource = "SheetsTable";

        /// <summary>
        /// The PDF image name is passed for Export To PDF as well as for Convert From PDF.
        /// </summary>
        private const string ConvertFromPdfTitleKey = "ConvertPdfToExcelDialogTitle";
        private const string ConvertFromPdfMsgKey = "ConvertPdfToExcelDialogMessage";
        private const string ConvertFromPdfImageSource = "SheetsExport";

        private const string InsertPivotTableTitleKey = "InsertPivotTablePremiumFeatureDialogTitle";
        private const string InsertPivotTableMsgKey = "InsertPivotTablePremiumFeatureDialogMessage";
        private const string InsertPivotTableImageSource = "SheetsPivotTable";

        private const string ConvertFromAppleiWorkFileImageSource = "SheetsiWork";

        private const string ThreadedCommentsTitleKey = "ThreadedCommentsPremiumFeatureDialogTitleNew";
        private const string ThreadedCommentsMsgKey = "ThreadedCommentsPremiumFeatureDialogMessage";
        private const string ThreadedCommentsImageSource = "SheetsThreadedComments";

        /// <summary>
        /// Unlike the other constants these are public, so other classes can read the translate
        /// keys; RegisterFeatures itself passes the title, message and image values.
        /// </summary>
        public const string TranslateSheetsFeatureDialogTitleKey = "TranslateSheetsFeatureDialogTitle";
        public const string TranslateSheetsFeatureDialogMsgKey = "TranslateDocumentsFeatureDialogMessage";
        public const string TrnaslateSheetsTipOfTheDayDialogKey = "TranslateDocumentsTipOfTheDayDialogMessage";
        public const string TranslateSheetsFeatureImageSource = "TranslateDocuments";

        private const string MoveOrCopyTitleKey = "MoveOrCopyPremiumFeatureDialogTitle";
        private const string MoveOrCopyMsgKey = "MoveOrCopyPremiumFeatureDialogMessage";
        private const string MoveOrCopyImageSource = "SheetsCopyandMoveSheets";

        #endregion

        /// <summary>
        /// Queried once per feature name inside RegisterFeatures to get that feature's
        /// related-feature list; readonly, so it stays the instance passed to the constructor.
        /// </summary>
        private readonly MiraLor.LockedFeatures.IRelatedFeatures relatedFeatures;

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelLockedFeatures"/> class.
        /// </summary>
        /// <param name="relatedFeatures">Instance of the RelatedFeatures class.</param>
        public ExcelLockedFeatures(MiraLor.LockedFeatures.IRelatedFeatures relatedFeatures)
        {
            // Rejecting null here guarantees that relatedFeatures is set for every call made after
            // the constructor returns.
            this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
        }

        #endregion

        #region Methods: Class overrides

        /// <summary>
        /// Registers all features
        /// </summary>
        protected override void RegisterFeatures()
        {
            // In most calls the same string serves as the feature name and as the lookup name for
            // related features, so renaming a feature means changing both strings.
            AddFeature("Data Validation",
                DataValidationTitleKey,
                DataValidationMsgKey,
                DataValidationImageSource,
                relatedFeatures.GetRelatedFeatures("Data Validation"));

            // Registers under its own name but reuses the Data Validation title key, message key
            // and image name.
            AddFeature("Validate Circle Data",
                DataValidationTitleKey,
                DataValidationMsgKey,
                DataValidationImageSource,
                relatedFeatures.GetRelatedFeatures("Validate Circle Data"));

            AddFeature("Group Data",
                GroupUngroupTitleKey,
                GroupUngroupMsgKey,
                GroupUngroupImageSource,
                relatedFeatures.GetRelatedFeatures("Group Data"));

            // Group Data and Ungroup Data share one key set, so both get the same title key,
            // message key and image name.
            AddFeature("Ungroup Data",
                GroupUngroupTitleKey,
                GroupUngroupMsgKey,
                GroupUngroupImageSource,
                relatedFeatures.GetRelatedFeatures("Ungroup Data"));

            AddFeature("Data Subtotal",
                SubtotalsTitleKey,
                SubtotalsMsgKey,
                SubtotalsImageSource,
                relatedFeatures.GetRelatedFeatures("Data Subtotal"));

            // First of five conditional formatting entries, all passing the identical key set and
            // image name.
            AddFeature("Highlight Cell Rules",
                ConditionalFormattingTitleKey,
                ConditionalFormattingMsgKey,
                ConditionalFormattingImageSource,
                relatedFeatures.GetRelatedFeatures("Highlight Cell Rules"));

            AddFeature("Top Bottom Average Rules",
                ConditionalFormattingTitleKey,
                ConditionalFormattingMsgKey,
                ConditionalFormattingImageSource,
                relatedFeatures.GetRelatedFeatures("Top Bottom Average Rules"));

            AddFeature("Custom Formula",
                ConditionalFormattingTitleKey,
                ConditionalFormattingMsgKey,
                ConditionalFormattingImageSource,
                relatedFeatures.GetRelatedFeatures("Custom Formula"));

            AddFeature("Clear Rules",
                ConditionalFormattingTitleKey,
                ConditionalFormattingMsgKey,
                ConditionalFormattingImageSource,
                relatedFeatures.GetRelatedFeatures("Clear Rules"));

            AddFeature("Manage Rules",
                ConditionalFormattingTitleKey,
                ConditionalFormattingMsgKey,
                ConditionalFormattingImageSource,
                relatedFeatures.GetRelatedFeatures("Manage Rules"));

            AddFeature("Format Painter",
                FormatPainterTitleKey,
                FormatPainterMsgKey,
                FormatPainterImageSource,
                relatedFeatures.GetRelatedFeatures("Format Painter"));

            AddFeature("Filter",
                FilteringTitleKey,
                FilteringMsgKey,
                FilteringImageSource,
                relatedFeatures.GetRelatedFeatures("Filter"));

            // Passes literal key strings instead of constants, so a key change has to be made in
            // the literal itself.
            AddFeature("Protect Document",
                "ProtectDocumentPremiumFeatureDialogTitle", // key titlu feature
                "ProtectDocumentFeatureMessage",
                ProtectImageSource,
                relatedFeatures.GetRelatedFeatures("Protect Document"));

            // Print adds a ContinueWithWatermark label and continueOnCancel: true as two extra
            // arguments; Export To PDF below passes the same pair.
            AddFeature("Print",
                "PrintDocumentPremiumFeatureDialogTitle",
                "PrintDocumentPremiumFeatureDialogMessage",
                PrintImageSource,
                relatedFeatures.GetRelatedFeatures("Print"),
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark,
                continueOnCancel: true);

            AddFeature("Insert Online Picture",
                "InsertOnlinePicturePremiumFeatureDialogTitle",
                "InsertOnlinePicturePremiumFeatureDialogMessage",
                InsertOnlinePictureImageSource,
                relatedFeatures.GetRelatedFeatures("Insert Online Picture"));

            AddFeature("Change Author",
                "ChangeAuthorTitle",
                "ChangeAuthorgMessage",
                ChangeAuthorImageSource,
                relatedFeatures.GetRelatedFeatures("Change Author"));

            AddFeature("Define Names",
                DefineNamesTitleKey,
                DefineNamesMsgKey,
                DefineNamesImageSource,
                relatedFeatures.GetRelatedFeatures("Define Names"));

            AddFeature("Insert Table",
                InsertTableTitleKey,
                InsertTableMsgKey,
                InsertTableImageSource,
                relatedFeatures.GetRelatedFeatures("Insert Table"));

            AddFeature("Convert From PDF",
                ConvertFromPdfTitleKey,
                ConvertFromPdfMsgKey,
                ConvertFromPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Convert From PDF"));

            // Uses its own literal keys but reuses the Convert From PDF image name, and like Print
            // passes the watermark label and continueOnCancel: true.
            AddFeature("Export To PDF",
                "ExportToPdfPremiumFeatureDialogTitle",
                "ExportToPdfPremiumFeatureDialogMessage",
                ConvertFromPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Export To PDF"),
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark,
                continueOnCancel: true);

            // The related features for this entry come from
            // GetConvertAppleiWorkFilesRelatedFeatures rather than from relatedFeatures, so the
            // lookup by name does not apply here.
            AddFeature("Convert From Apple iWork File",
                "ConvertAppleiWorkFilesTitle",
                "ConvertAppleiWorkFilesMessage",
                ConvertFromAppleiWorkFileImageSource,
                GetConvertAppleiWorkFilesRelatedFeatures());


            // Reuses the Print keys, image name and related-feature list, which is looked up under
            // "Print" rather than under its own name. It leaves out the watermark label and the
            // continueOnCancel argument that Print passes.
            AddFeature("RemoveWatermark",
                        "PrintDocumentPremiumFeatureDialogTitle",
                        "PrintDocumentPremiumFeatureDialogMessage",
                        PrintImageSource,
                        relatedFeatures.GetRelatedFeatures("Print"));

            AddFeature("Insert Pivot Table",
                    InsertPivotTableTitleKey,
                    InsertPivotTableMsgKey,
                    InsertPivotTableImageSource,
                    relatedFeatures.GetRelatedFeatures("Insert Pivot Table"));

            AddFeature("Threaded Comment",
                    ThreadedCommentsTitleKey,
                    ThreadedCommentsMsgKey,
                    ThreadedCommentsImageSource,
                    relatedFeatures.GetRelatedFeatures("Threaded Comment"));

            // Passes the public translate constants declared above.
            AddFeature("Translate",
                       TranslateSheetsFeatureDialogTitleKey,
                       TranslateSheetsFeatureDialogMsgKey,
                       TranslateSheetsFeatureImageSource,
                       relatedFeatures.GetRelatedFeatures("Translate"));

            // Last entry registered; AddFeature receives the entries in the order they are written
            // in this method.
            AddFeature("Move or Copy Sheet",
                       MoveOrCopyTitleKey,
                       MoveOrCopyMsgKey,
                       MoveOrCopyImageSource,
                       relatedFeatures.GetRelatedFeatures("Move or Copy Sheet"));
        }

        #endregion
    }
}

using MiraLor.LockedFeatures;

namespace WordApp
{
    /// <summary>
    /// The word processor's premium features that WordWindow's commands and the file menu name: protecting the document,
    /// threaded comments, printing and exporting to PDF (the last two continued with a watermark, as the spreadsheet's), and
    /// converting a PDF or an Apple iWork document as it opens (104's OfficeOpenFileConverter), each with the texts that the
    /// spreadsheet's locked features show for them (the PDF conversion's, for Word).
    /// </summary>
    public class WordLockedFeatures : LockedFeaturesBase
    {
        protected override void RegisterFeatures()
        {
            AddFeature("Protect Document", ProtectDocumentTitleKey, ProtectDocumentMsgKey, "ProtectDocument");
            AddFeature("Threaded Comment", "ThreadedCommentsPremiumFeatureDialogTitleNew", "ThreadedCommentsPremiumFeatureDialogMessage", "InsertComment");
            AddFeature("Print", PrintDocumentTitleKey, PrintDocumentMsgKey, "Print", null,
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark, continueOnCancel: true);
            AddFeature("Export To PDF", ExportToPdfTitleKey, ExportToPdfMsgKey, "ExportToPDF", null,
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark, continueOnCancel: true);
            AddFeature("Convert From PDF", "ConvertPdfToWordDialogTitle", "ConvertPdfToWordDialogMessage", "ExportToPDF");
            AddFeature("Convert From Apple iWork File", ConvertAppleiWorkFilesTitleKey, ConvertAppleiWorkFilesMessageKey, "DocumentsiWork",
                GetConvertAppleiWorkFilesRelatedFeatures());
        }
    }
}

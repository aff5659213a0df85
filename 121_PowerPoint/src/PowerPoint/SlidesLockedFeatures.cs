using MiraLor.LockedFeatures;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's premium features that the common window and file opening name for it: exporting to
    /// PDF (continued with a watermark) and converting an Apple iWork presentation (.key), each with the texts that the
    /// spreadsheet's locked features show for them.
    /// </summary>
    public class SlidesLockedFeatures : LockedFeaturesBase
    {
        protected override void RegisterFeatures()
        {
            AddFeature("Export To PDF", ExportToPdfTitleKey, ExportToPdfMsgKey, "SlidesExport", null,
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark, continueOnCancel: true);
            AddFeature("Convert From Apple iWork File", ConvertAppleiWorkFilesTitleKey, ConvertAppleiWorkFilesMessageKey, "SlidesiWork",
                GetConvertAppleiWorkFilesRelatedFeatures());
        }
    }
}

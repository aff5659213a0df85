using MiraLor.LockedFeatures;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's premium features: those that the common window and file opening name for it,
    /// exporting to PDF (continued with a watermark) and converting an Apple iWork presentation (.key), each with the
    /// texts that the spreadsheet's locked features show for them; those that the ribbon's items lock (the Design
    /// and Slide Master tabs' themes, the Review tab's inking, the Slideshow tab's presenter view), by the names below;
    /// and the online pictures that 093's OnlineGallery asks for (Insert's Online Pictures).
    /// </summary>
    public class PowerpointLockedFeatures : LockedFeaturesBase
    {
        public const string Themes = nameof(Themes);
        public const string Inking = nameof(Inking);
        public const string PresenterView = "Presenter View";

        protected override void RegisterFeatures()
        {
            AddFeature("Export To PDF", ExportToPdfTitleKey, ExportToPdfMsgKey, "SlidesExport", null,
                QuareFen.Localization.Resources.SharedStrings.ContinueWithWatermark, continueOnCancel: true);
            AddFeature("Convert From Apple iWork File", ConvertAppleiWorkFilesTitleKey, ConvertAppleiWorkFilesMessageKey, "SlidesiWork",
                GetConvertAppleiWorkFilesRelatedFeatures());
            AddFeature(Themes, "ThemesPremiumFeatureDialogTitle", "ThemesPremiumFeatureDialogMessage", "SlidesThemes");
            AddFeature(Inking, "InkingPremiumFeatureDialogTitle", "InkingPremiumFeatureDialogMessage", "SlidesInking");
            AddFeature(PresenterView, "PresenterViewPremiumFeatureDialogTitle", "PresenterViewPremiumFeatureDialogMessage", "SlidesPresenterView");
            AddFeature("Insert Online Picture", InsertOnlinePictureTitleKey, InsertOnlinePictureMsgKey, "SlidesOnlinePicture");
        }
    }
}

using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.GoPremium.Features
{
    /// <summary>
    /// The suite's premium features as the upgrade dialog lists them (entries are resource keys); only the first is
    /// marked. A new list is built on every call.
    /// </summary>
    public class GeneralPremiumFeatures : IGeneralPremiumFeatures
    {
        public IEnumerable<FeatureViewModel> GetFeatures()
        {
            return new List<FeatureViewModel>
            {
                new("DocumentEditingFeature", true),
                new("PrintAndExportToPdfFeature", false),
                new("ConvertPdfFilesFeature", false),
                new("DocumentsPremiumFeatures", false),
                new("SheetsPremiumFeatures", false),
                new("SlidesPremiumFeatures", false),
                new("MailGoPremiumFeatures", false),
            };
        }
    }
}

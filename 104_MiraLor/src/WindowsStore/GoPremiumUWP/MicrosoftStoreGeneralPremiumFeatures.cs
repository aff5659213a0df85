/*
 * Supplies the fixed list of feature entries for the premium dialogs: seven FeatureViewModel items
 * in a set order, built fresh on each call.
 */
using MiraLor.Controls.Dialogs.GoPremium.Features;
using System.Collections.Generic;

namespace MiraLor.WindowsStore.GoPremiumUWP
{
    public class MicrosoftStoreGeneralPremiumFeatures : IGeneralPremiumFeatures
    {
        public IEnumerable<FeatureViewModel> GetFeatures()
        {
            // A new list is returned on every call, so a caller can change it without affecting
            // later calls. Only the first entry passes true.
            return new List<FeatureViewModel>
            {
                new ("DocumentEditingFeature",true),
                new ("PrintAndExportToPdfFeature",false),
                new ("ConvertPdfFilesFeature",false),
                new ("DocumentsPremiumFeatures",false),
                new ("SheetsPremiumFeatures",false),
                new ("SlidesPremiumFeatures",false),
                new ("MailGoPremiumFeatures",false),
            };
        }
    }
}

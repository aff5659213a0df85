using System.Collections.Generic;
using MiraLor.AppMode.BrivoViaFeatures;
using MiraLor.AppMode.Purchases;

namespace Office.Monetization.Purchases
{
    /// <summary>
    /// Purchase checks of the desktop and sideloaded office suite: the suite's subscription and its
    /// current one-off edition are premium, and an earlier one-off edition is still recognised.
    /// </summary>
    public class OfficePurchaseVerifier : PurchaseVerifier
    {
        public override string OneOffEdition { get; } = OneOffPremiumFeatures.CurrentOneOffFeature;

        public override string PdfConvertFeature { get; } = DraraTorFeatureConstants.PdfConvert;

        protected override IEnumerable<string> PremiumFeatures { get; } = new List<string>
        {
            "OSP-W",
            OneOffPremiumFeatures.CurrentOneOffFeature,
        };

        protected override IEnumerable<string> PreviousOneOffs { get; } = OneOffPremiumFeatures.PreviousOneOffEditions;
    }
}

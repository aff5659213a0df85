/*
 * Supplies the settings for a PDF product's purchase verifier: no one-off edition, no earlier
 * one-offs, one conversion feature identifier and one premium feature identifier.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.AppMode.Purchases
{
    public class UwpPdfPurchaseVerifier : PurchaseVerifier
    {
        public override string OneOffEdition => null;
        protected override IEnumerable<string> PreviousOneOffs => Enumerable.Empty<string>();

        public override string PdfConvertFeature { get; } = "OSP-W-PDF-EXTRA-CONVERT";
        protected override IEnumerable<string> PremiumFeatures { get; } = new List<string>()
        {
            "OSP-W-PDF-EXTRA"
        };
    }
}

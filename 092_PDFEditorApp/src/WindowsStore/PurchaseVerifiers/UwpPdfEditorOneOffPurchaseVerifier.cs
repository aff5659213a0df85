/*
 * Configures the shared PurchaseVerifier for the one-off build. Only the current one-off feature
 * is listed as premium, and no earlier one-off editions are listed.
 */
using System.Collections.Generic;
using System.Linq;
using MiraLor.AppMode.Purchases;

namespace PDFEditorApp.WindowsStore.PurchaseVerifiers
{
    public class UwpPdfEditorOneOffPurchaseVerifier : PurchaseVerifier
    {
        public override string OneOffEdition => PdfEditorOneOffFeatures.CurrentOneOffFeature;
        public override string PdfConvertFeature => "OSP-W-PDF-EXTRA-CONVERT";

        protected override IEnumerable<string> PremiumFeatures { get; } = new List<string>
        {
            PdfEditorOneOffFeatures.CurrentOneOffFeature
        };

        protected override IEnumerable<string> PreviousOneOffs { get; } = Enumerable.Empty<string>();
    }
}

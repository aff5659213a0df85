/*
 * Supplies the PDF editor's feature identifiers to the PurchaseVerifier base: the current and
 * earlier one-off editions come from PdfEditorOneOffFeatures, and the conversion and plain premium
 * identifiers are literals.
 */
namespace MiraLor.AppMode.Purchases
{
    public class PdfEditorPurchaseVerifier : PurchaseVerifier
    {
        public override string OneOffEdition { get; } =
            PdfEditorOneOffFeatures.CurrentOneOffFeature;

        public override string PdfConvertFeature { get; } = "OSP-W-PDF-EXTRA-CONVERT";

        /// <summary>
        /// The current one-off edition is listed here as well, so it counts as premium alongside
        /// the plain OSP-W-PDF-EXTRA identifier.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<string> PremiumFeatures { get; } =
            new System.Collections.Generic.List<string>
            {
                "OSP-W-PDF-EXTRA",
                PdfEditorOneOffFeatures.CurrentOneOffFeature
            };

        protected override System.Collections.Generic.IEnumerable<string> PreviousOneOffs { get; }
            = PdfEditorOneOffFeatures.PreviousOneOffFeatures;
    }
}

/*
 * Fixes the purchase verifier's product-specific values: one premium feature code, a PDF convert
 * feature code and no previous one-off editions.
 */
using MiraLor.AppMode.Purchases;

namespace Synchronizer.Apps.Common;

public class SynchronizerPurchaseVerifier : PurchaseVerifier
{
    /// <summary>
    /// Both premium-feature properties return the same single-item list, so changing
    /// ProductPremiumFeatures changes PremiumFeatures too.
    /// </summary>
    protected override IEnumerable<string> PremiumFeatures => ProductPremiumFeatures;
    public override string OneOffEdition { get; } = string.Empty;

    public override string PdfConvertFeature { get; } = "OSP-W-PDF-CONVERT";

    protected override IEnumerable<string> ProductPremiumFeatures { get; } =
        new List<string> { "MDP-W" };

    protected override IEnumerable<string> PreviousOneOffs { get; } = Enumerable.Empty<string>();
}

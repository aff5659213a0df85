/*
 * Defines the one-off purchase verifier: both the edition and its only premium feature are the
 * current one-off feature, the PDF convert feature is a fixed id, and there are no previous
 * one-offs.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.AppMode.Purchases;

public class UwpOfficeSuiteOneOffPurchaseVerifier : PurchaseVerifier
{
    public override string OneOffEdition { get; } = OneOffPremiumFeatures.CurrentOneOffFeature;

    public override string PdfConvertFeature { get; } = "OSP-W-PDF-CONVERT";

    protected override IEnumerable<string> PremiumFeatures { get; } =
        new List<string>() { OneOffPremiumFeatures.CurrentOneOffFeature };

    protected override IEnumerable<string> PreviousOneOffs { get; } = Enumerable.Empty<string>();
}

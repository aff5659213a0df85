/*
 * Supplies the fixed default feature identifiers for the subscription in-app purchase: three
 * string codes.
 */
using System.Collections.Generic;

namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider
{
    public class OfficeSuiteInAppDefaultFeatures : IInAppDefaultFeatures
    {
        public IEnumerable<string> Features { get; } =
        [
            "OSP-W",
            "OSP-W-PDF-CONVERT",
            "OSP-W-IWORK-CONVERT",
        ];
    }
}

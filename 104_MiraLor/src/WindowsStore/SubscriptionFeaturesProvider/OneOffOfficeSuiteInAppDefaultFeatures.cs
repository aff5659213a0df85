/*
 * Supplies the default in-app feature list for the one-off purchase: only the current one-off
 * feature identifier.
 */
using MiraLor.AppMode.Purchases;
using System.Collections.Generic;

namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider
{
    public class OneOffOfficeSuiteInAppDefaultFeatures : IInAppDefaultFeatures
    {
        public IEnumerable<string> Features { get; } =
        [
            OneOffPremiumFeatures.CurrentOneOffFeature
        ];
    }
}

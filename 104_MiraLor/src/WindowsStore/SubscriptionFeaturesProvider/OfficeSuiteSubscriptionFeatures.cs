/*
 * Supplies the three feature identifiers for the office suite subscription, as a new array on each
 * call.
 */
using System.Collections.Generic;

namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider
{
    public class OfficeSuiteSubscriptionFeatures : ISubscriptionFeatures
    {
        public IEnumerable<string> Get()
        {
            return new[]
            {
                "OSP-W",
                "OSP-W-PDF-CONVERT",
                "OSP-W-IWORK-CONVERT",
            };
        }
    }
}

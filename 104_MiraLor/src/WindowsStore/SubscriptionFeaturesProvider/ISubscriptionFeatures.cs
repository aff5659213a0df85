/*
 * Declares a source of subscription feature identifiers, returned by Get.
 */
using System.Collections.Generic;

namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider
{
    public interface ISubscriptionFeatures
    {
        IEnumerable<string> Get();
    }
}

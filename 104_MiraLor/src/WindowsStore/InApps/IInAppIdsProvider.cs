/*
 * Exposes the supported in-app identifiers along with the one-off and subscription identifiers.
 */
using System.Collections.Generic;

namespace MiraLor.WindowsStore.InApps
{
    public interface IInAppIdsProvider
    {
        IEnumerable<string> SupportedInAppIds { get; }
        string OneOffId { get; }
        string OneOffInAppId { get; }
        string SubscriptionId { get; }
    }
}

/*
 * Supplies a subscription identifier and extends IChangeable.
 */
using MiraLor.TagManager.Providers;

namespace MiraLor.WindowsStore.InApps
{
    public interface ISubscriptionInAppProvider : IChangeable
    {
        string GetSubscriptionId();
    }
}

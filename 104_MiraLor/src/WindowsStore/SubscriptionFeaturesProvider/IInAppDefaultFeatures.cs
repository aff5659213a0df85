using System.Collections.Generic;

namespace MiraLor.WindowsStore.SubscriptionFeaturesProvider
{
    /// <summary>
    /// Gives the default feature labels for an in-app id. Server values take precedence when they
    /// differ.
    /// </summary>
    public interface IInAppDefaultFeatures
    {
        /// <summary>
        /// Determines which features are by default associated with this inAppId.
        /// In case they have changed on the server the server features will be used.
        /// Check ServerInAppInfoSubscriptionProvider for a list of the used feature labels.
        /// This is common for WD and SE.
        /// </summary>
        IEnumerable<string> Features { get; }
    }
}

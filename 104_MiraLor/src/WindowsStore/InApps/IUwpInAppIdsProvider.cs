using System.Collections.Generic;

namespace MiraLor.WindowsStore.InApps
{
    /// <summary>
    /// Handles all info related to InAppIds
    /// </summary>
    public interface IUwpInAppIdsProvider
    {
        /// <summary>
        /// The in-app ids this build can sell through the Store.
        /// </summary>
        IEnumerable<string> SupportedInAppIds { get; }

        /// <summary>
        /// The Store product id and the in-app id for the one-off purchase are kept apart.
        /// </summary>
        string OneOffStoreProductId { get; }

        string OneOffInAppId { get; }
    }
}

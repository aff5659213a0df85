/*
 * Supplies the store product id and in-app id for the one-off purchase, together with the list of
 * supported in-app ids given at construction.
 */
using System.Collections.Generic;
using MiraLor.TagManager.Providers.InApps;

namespace MiraLor.WindowsStore.InApps
{
    public class OfficeSuiteStoreInAppIds : IUwpInAppIdsProvider
    {
        private const string OfficeSuiteOneOffInAppId = "MicrosoftStore.OfficeSuite.OneOff.2023";

        /// <summary>
        /// Read from the app configuration when the instance is created, while OneOffInAppId comes
        /// from the constant above.
        /// </summary>
        public string OneOffStoreProductId { get; } = AppConfiguration.OfficeSuiteOneOffStoreProductId;
        
        public string OneOffInAppId { get; } = OfficeSuiteOneOffInAppId;

        public OfficeSuiteStoreInAppIds(IEnumerable<string> supportedInAppIds)
        {
            SupportedInAppIds = supportedInAppIds;
        }

        public IEnumerable<string> SupportedInAppIds { get; }
    }
}

/*
 * Read-only result that pairs whether the app licence is held with the Store licence object and an
 * in-app identifier.
 */
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    public class AppLicenseCheckResult
    {
        /// <summary>
        /// All three values are set here once and never change afterwards.
        /// </summary>
        public AppLicenseCheckResult(bool hasAppLicense, StoreAppLicense storeAppLicense, string inAppId)
        {
            this.HasAppLicense = hasAppLicense;
            this.StoreAppLicense = storeAppLicense;
            this.InAppId = inAppId;
        }

        public bool HasAppLicense { get; }
        public StoreAppLicense StoreAppLicense { get; }
        public string InAppId { get; }
    }
}

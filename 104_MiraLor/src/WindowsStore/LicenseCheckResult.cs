/*
 * Read-only result joining the app licence check with a sequence of Store subscription licences.
 */
using System.Collections.Generic;
using Windows.Services.Store;

namespace MiraLor.WindowsStore
{
    public class LicenseCheckResult
    {
        public LicenseCheckResult(
            AppLicenseCheckResult appLicenseCheckResult,
            IEnumerable<StoreLicense> subsciptionLicenses)
        {  
            this.AppLicenseCheckResult = appLicenseCheckResult;
            this.SubsciptionLicenses = subsciptionLicenses;
        }
    
        public AppLicenseCheckResult AppLicenseCheckResult { get; }

        /// <summary>
        /// The sequence passed in is kept without copying, so a deferred sequence runs again on
        /// each enumeration.
        /// </summary>
        public IEnumerable<StoreLicense> SubsciptionLicenses { get; }
    }
}

// Stand-in for the Windows Runtime's package manager (Windows.Management.Deployment): the operating
// system's package store is not rebuilt. The process runs outside it, so no package is found for any user.
using System.Collections.Generic;
using Windows.ApplicationModel;

namespace Windows.Management.Deployment
{
    public sealed class PackageManager
    {
        /// <summary>The packages installed for the user (an empty id is the current user): none here.</summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId)
        {
            return new Package[0];
        }

        /// <summary>
        /// The packages of the given family installed for the user (an empty id is the current user):
        /// none here.
        /// </summary>
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return new Package[0];
        }
    }
}

using System;
using Windows.ApplicationModel;

namespace QuareFen.Windows
{
    /// <summary>
    /// A package's four-part version as the framework's <see cref="Version"/>, which the update and
    /// dependency checks compare.
    /// </summary>
    public static class PackageVersionExtensions
    {
        public static Version ToSystemVersion(this PackageVersion version)
        {
            return new Version(version.Major, version.Minor, version.Build, version.Revision);
        }
    }
}

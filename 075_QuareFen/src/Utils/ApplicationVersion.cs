using System;
using System.Reflection;

namespace QuareFen.Utils
{
    /// <summary>
    /// Utils for handling version numbers and versioning related checks of the application.
    /// </summary>
    public static class ApplicationVersion
    {
        private const int BuildNumberEpoch = 1;

        /// <summary>
        /// Gets the application version formatted to a human-readable string.
        /// </summary>
        /// <returns>
        /// The formatted application version string.
        /// </returns>
        public static string GetApplicationVersion()
        {
            return GetCurrentApplicationVersion().ToString();
        }

        public static Version GetReconstructedVersion(Version version)
        {
            var build = version.Build == 0 ? 0 : 50000 + version.Build;
            return new Version(version.Major, version.Minor, build, 0);
        }

        /// <summary>
        /// Gets the current executable application version.
        /// </summary>
        /// <returns>
        /// The application version.
        /// </returns>
        public static Version GetCurrentApplicationVersion()
        {
            // GetEntryAssembly can return null when called from unmanaged code, and a null version
            // makes GetReconstructedVersion throw.
            return GetReconstructedVersion(Assembly.GetEntryAssembly().GetName().Version);
        }

        /// <summary>
        /// Gets the current executing version number of QuareFen (not the application).
        /// </summary>
        /// <returns>
        /// The version of the current executing assembly.
        /// </returns>
        public static Version GetCurrentExecutingVersion()
        {
            return GetReconstructedVersion(Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}

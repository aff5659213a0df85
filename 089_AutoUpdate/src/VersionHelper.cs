using System;

namespace AutoUpdate
{
    public static class VersionHelper
    {
        public static Version AddZeroRevisionIfNotSpecified(this Version version)
        {
            // Fills a missing build and revision (-1) with zero, so 2.1.5 becomes 2.1.5.0 and 0.9 becomes 0.9.0.0.
            return version.Revision == -1
                ? new Version(version.Major, version.Minor, Math.Max(version.Build, 0), 0)
                : version;
        }
    }
}

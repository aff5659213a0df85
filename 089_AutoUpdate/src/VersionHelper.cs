using System;

namespace AutoUpdate
{
    public static class VersionHelper
    {
        public static Version AddZeroRevisionIfNotSpecified(this Version version)
        {
            // Fills a missing revision (-1) with zero, so 2.1.5 becomes 2.1.5.0.
            return version.Revision == -1
                ? new Version(version.Major, version.Minor, version.Build, 0)
                : version;
        }
    }
}

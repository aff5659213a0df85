/*
 * Reads the running OS version from Environment.OSVersion and tests whether it is 10.0 or later.
 */
using System;

namespace OfficeSuite.Framework
{
    public class WindowsVersion
    {
        private static Version win10Version = new Version(10, 0);

        public static bool IsWindows10OrHigher()
        {
            // Versions compare field by field, so 10.0.19045 counts as at least 10.0.
            return (Environment.OSVersion.Version >= win10Version);
        }

        public static Version Current
        {
            get
            {
                return Environment.OSVersion.Version;
            }
        }
    }
}

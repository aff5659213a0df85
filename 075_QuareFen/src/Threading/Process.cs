namespace QuareFen.Threading
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    public class Process
    {
        private const long APPMODEL_ERROR_NO_PACKAGE = 15700;

        /// <summary>
        /// This P/Invoke call is the only reliable way to check packagedness.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder? packageFullName);

        public static bool HasPackageIdentity()
        {
            if (IsWindows7OrLower)
            {
                // GetCurrentPackageFullName is not available on Windows 7 or lower.
                return false;
            }

            // Determine whether the app is running as packaged or unpackaged.
            int length = 0;
            StringBuilder sb = new StringBuilder(0);
            // This first call, with zero length, only reports the buffer size needed; its return
            // code is not checked.
            GetCurrentPackageFullName(ref length, sb);

            sb = new StringBuilder(length);
            // A buffer of the reported size is used; only the no-package code counts as
            // unpackaged, so any other result is treated as packaged.
            int error = GetCurrentPackageFullName(ref length, sb);

            return error != APPMODEL_ERROR_NO_PACKAGE;
        }

        private static bool IsWindows7OrLower
        {
            get
            {
                int versionMajor = System.Environment.OSVersion.Version.Major;
                int versionMinor = System.Environment.OSVersion.Version.Minor;
                // Major.Minor as a decimal, e.g. 6.1 stays 6.1 and 10.0 stays 10.0; Windows 7
                // reports 6.1.
                double version = (double)versionMajor + ((double)versionMinor / 10);
                return version <= 6.1;
            }
        }
    }
}

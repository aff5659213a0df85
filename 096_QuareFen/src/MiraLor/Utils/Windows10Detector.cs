/*
 * Decides the Windows version from the CurrentMajorVersionNumber registry value, which it compares
 * with major version 10.
 */
using Microsoft.Win32;
using QuareFen.Core;
using System;

namespace MiraLor.Utils
{
    /// <summary>
    /// Windows 10 detector.
    /// </summary>
    public static class Windows10Detector
    {
        private static string localMachineSubKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private static string osVersionRegistryName = "CurrentMajorVersionNumber";
        private static Version win10Version = new Version(10, 0);

        /// <summary>
        /// Get the value for os version from the registry
        /// </summary>        
        public static bool IsWindows10OrHigher()
        {
            if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, localMachineSubKey, osVersionRegistryName, out int osVersion))
            {
                // An unreadable or missing registry value is treated as not Windows 10.
                return false;
            }
            // True only when the stored major number equals 10 exactly. Any other value returns
            // false.
            if (osVersion == win10Version.Major)
            {
                return true;
            }
            return false;
        }
    }
}

/*
 * Reads the Windows build number, update revision and product name from the CurrentVersion key
 * under HKLM. The values are read once in the constructor and exposed as read-only properties.
 */
using Microsoft.Win32;
using QuareFen.Core;

namespace MiraLor.Utils
{
    /// <summary>
    /// Contains all the information we have about the current operating system.
    /// </summary>
    public class OperatingSystemVersionProvider
    {
        private const string LocalMachineSubKey = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
        private const string CurrentBuildRegistryName = "CurrentBuild";
        private const string UpdateBuildRevisionRegistryName = "UBR";
        private const string ProductNameRegistryName = "ProductName";

        private readonly string currentBuild;
        private readonly string productName;

        public OperatingSystemVersionProvider()
        {
            RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, LocalMachineSubKey, CurrentBuildRegistryName, out currentBuild);
            string value = currentBuild;
            static int parseConvert(string str) => int.TryParse(str, out int val) ? val : 0;
            // A missing or non-numeric build string gives 0; for example, "19045" parses to 19045.
            Build = value == null ? 0 : parseConvert(value);

            // Revision stays 0 when the UBR value cannot be read as an integer.
            if (RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, LocalMachineSubKey, UpdateBuildRevisionRegistryName, out int revision))
            {
                Revision = revision;
            }

            RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, LocalMachineSubKey, ProductNameRegistryName, out productName);
        }

        public string CurrentBuild => currentBuild;

        public string ProductName => productName;

        public int Build { get; }

        public int Revision { get; }
    }
}

using System;
using System.IO;

namespace QuareFen.Constants
{
    public static class FilePathConstants
    {
        /// <summary>
        /// The install configuration that every module of a sideloaded install shares, in the
        /// machine-wide application data.
        /// </summary>
        public static string InstallConfigurationDataFilePath => Path.Combine(
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
            "QuareFen",
            "InstallConfigurationData.json");
    }
}

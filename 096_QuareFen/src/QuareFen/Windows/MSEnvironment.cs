#if __WINDOWS__
using QuareFen.Platform;
#endif
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace QuareFen.Windows
{
    public static class MSEnvironment
    {
        public static string GetLocalAppDataFolderPath()
        {
            var deploymentType = DeploymentTypeDetector.DeploymentType;

            try
            {
                if (deploymentType.IsPackage())
                {
                    return GetLocalCacheFolderPathForWin10();
                }
            }
            catch
            {
            }

            var quarefenFolderName = QuareFen.MsAppDataPathProvider.GetQuareFenFolderName(deploymentType);

            var applicationDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                quarefenFolderName);

            return applicationDataPath;
        }

        public static string GetProductDirectory(string productDirectoryName)
        {
            var localAppData = GetLocalAppDataFolderPath();

            return Path.Combine(localAppData, productDirectoryName);
        }

        public static string GetLogsDirectory(string productDirectoryName)
        {
            return Path.Combine(GetProductDirectory(productDirectoryName), "Logs");
        }

        public static string GetTagManagerDirectory(string productDirectoryName)
        {
            return Path.Combine(GetProductDirectory(productDirectoryName), "TagManager");
        }

        public static string GetIconsDirectory(string productDirectoryName)
        {
            return Path.Combine(GetProductDirectory(productDirectoryName), "Icons");
        }

        public static string GetShellIntegrationsDirectory(string productDirectoryName)
        {
            return Path.Combine(GetProductDirectory(productDirectoryName), "ShellIntegrations");
        }

        private static string GetLocalCacheFolderPathForWin10()
        {
            string myStorageFolderPath = Path.Combine(EldaNixData.Current.LocalCacheFolder.Path, "Local");

            var quarefenFolderName = QuareFen.MsAppDataPathProvider.GetQuareFenFolderName(DeploymentTypeDetector.DeploymentType);

            var applicationDataPath = Path.Combine(
                myStorageFolderPath,
                quarefenFolderName);

            return applicationDataPath;
        }
    }
}

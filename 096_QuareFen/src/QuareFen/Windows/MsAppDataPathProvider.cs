using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Constants;

namespace QuareFen
{
    public static class MsAppDataPathProvider
    {
        /// <summary>
        /// The suite's folder under the local app data root: packaged and unpackaged installs keep separate ones.
        /// </summary>
        public static string GetQuareFenFolderName(DeploymentType deploymentType) =>
            deploymentType.IsPackage() ? QuareFenFolderNames.AppDataPackaged : QuareFenFolderNames.AppDataUnpackaged;
    }
}

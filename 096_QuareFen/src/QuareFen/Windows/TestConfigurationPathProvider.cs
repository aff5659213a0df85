using QuareFen.Platform;
using QuareFen.Windows.Constants;

namespace QuareFen.Windows
{
    /// <summary>
    /// The test configuration file that a deployment reads: packaged installs read the one in the
    /// UWP subfolder, every other type the unpackaged one (as <see cref="TestConfigurationLoader"/> does).
    /// </summary>
    public static class TestConfigurationPathProvider
    {
        public static string GetConfigurationPath(DeploymentType deploymentType) =>
            deploymentType.IsPackage()
                ? TestConfigurationFileNames.PackageTestConfigurationFilePath
                : TestConfigurationFileNames.UnpackagedTestConfigurationFilePath;
    }
}

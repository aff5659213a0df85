/*
 * Small predicates over DeploymentType, plus a display name for each value. IsPackage is true for
 * both packaged kinds, store and sideloaded.
 */
using QuareFen.Platform;

namespace QuareFen.Windows
{
    public static class DeploymentTypeExtensions
    {
        public static bool IsMicrosoftStore(this DeploymentType deploymentType) => deploymentType == DeploymentType.MicrosoftStore;

        public static bool IsSideLoading(this DeploymentType deploymentType) => deploymentType == DeploymentType.SideLoading;

        public static bool IsDesktop(this DeploymentType deploymentType) => deploymentType == DeploymentType.Desktop;

        public static bool IsPackage(this DeploymentType deploymentType) => deploymentType == DeploymentType.MicrosoftStore || deploymentType == DeploymentType.SideLoading;

        public static string GetDeploymentTypeName(this DeploymentType deploymentType)
        {
            if (IsMicrosoftStore(deploymentType))
                return "MicrosoftStore";

            if (IsSideLoading(deploymentType))
                return "SideLoading";

            // Desktop, and any value outside the two packaged kinds, both fall back to "Desktop".
            return "Desktop";
        }
    }
}

/*
 * Builds registry key paths by joining a base path, a root key name chosen by deployment type, and
 * an optional sub-key, all separated by backslashes. With the default base path,
 * GetSubKeyPath("X") returns 'Software\<root>\X', where <root> is whatever
 * MsRegistryKeyNameProvider.GetQuareFenRootKeyName returns for the deployment type.
 */
using QuareFen.Platform;
using QuareFen.Utils;

namespace QuareFen.Windows.Appx
{
    public class DefaultMsRegistryKeyNameProvider : IMsRegistryKeyNameProvider
    {
        private readonly string basePath;
        private readonly DeploymentType deploymentType;

        public DefaultMsRegistryKeyNameProvider(DeploymentType deploymentType)
            : this("Software", deploymentType)
        {
        }

        public DefaultMsRegistryKeyNameProvider(string basePath, DeploymentType deploymentType)
        {
            this.basePath = basePath;
            this.deploymentType = deploymentType;
        }

        /// <summary>
        /// The root name is looked up again on every call; it is not cached.
        /// </summary>
        public string GetBaseKeyPath() => basePath + "\\" + GetDeploymentTypeKeyName();

        public string GetSubKeyPath(string subKeyName) => GetBaseKeyPath() + "\\" + subKeyName;

        private string GetDeploymentTypeKeyName() => MsRegistryKeyNameProvider.GetQuareFenRootKeyName(deploymentType);
    }
}

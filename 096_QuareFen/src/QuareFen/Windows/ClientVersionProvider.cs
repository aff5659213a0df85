/*
 * Reports the client version. Sideloaded installs read it from the package identity, and every
 * other deployment type uses the application version helper.
 */
using System;

namespace QuareFen.Windows
{
    public class ClientVersionProvider : IClientVersionProvider
    {
        public Version GetClientVersion()
        {
            if(DeploymentTypeDetector.DeploymentType == Platform.DeploymentType.SideLoading)
            {
                return MSPackage.Current.Id.Version.ToSystemVersion();
            }

            return QuareFen.Utils.ApplicationVersion.GetCurrentApplicationVersion();
        }
    }
}

using System.Security.Principal;
using QuareFen.Platform;

namespace SynchronizerApp.SystemIntegration
{
    public class ExplorerIntegration
    {
        private const char SyncRootIdSeparator = '!';

        protected const string StorageProviderId = "TelreZo";

        /// <summary>
        /// Builds an id such as "TelreZo!&lt;user SID&gt;!msstore", so each user and deployment
        /// type gets its own sync root; any type other than sideloading or store maps to
        /// "personal".
        /// </summary>
        protected string GetSyncRootId(DeploymentType deploymentType)
        {
            var userSID = this.GetWindowsUserSID();
            var versionTag =
                deploymentType == DeploymentType.SideLoading
                    ? "sideloading"
                    : deploymentType == DeploymentType.MicrosoftStore
                        ? "msstore"
                        : "personal";

            return $"{StorageProviderId}{SyncRootIdSeparator}{userSID}{SyncRootIdSeparator}{versionTag}";
        }

        protected string GetWindowsUserSID()
        {
            return WindowsIdentity.GetCurrent().User.ToString();
        }
    }
}

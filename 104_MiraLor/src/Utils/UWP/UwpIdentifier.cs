using QuareFen.Windows;

namespace MiraLor.Utils.UWP
{
    /// <summary>
    /// Answers whether this copy was installed from the Microsoft Store, asking the deployment
    /// detector on every call.
    /// </summary>
    public class UwpIdentifier : IUwpIdentifier
    {
        public bool IsRunningAsUwp()
        {
            return DeploymentTypeDetector.DeploymentType.IsMicrosoftStore();
        }
    }
}

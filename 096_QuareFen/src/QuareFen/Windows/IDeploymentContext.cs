using QuareFen.Platform;

namespace QuareFen.Windows
{
    public interface IDeploymentContext
    {
        DeploymentType DeploymentType { get; }
    }
}

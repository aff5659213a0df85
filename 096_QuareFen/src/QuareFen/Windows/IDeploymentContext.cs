namespace QuareFen.Platform
{
    public interface IDeploymentContext
    {
        DeploymentType DeploymentType { get; }
    }
}

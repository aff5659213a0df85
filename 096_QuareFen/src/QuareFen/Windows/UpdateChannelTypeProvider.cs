using QuareFen.Configuration.Installer;
using QuareFen.Windows.Registries;

namespace QuareFen.Windows;

/// <summary>
/// The update channel that the product's registry key holds for this deployment: beta, or release for any other.
/// </summary>
public class UpdateChannelTypeProvider : IUpdateChannelTypeProvider
{
    private readonly string productName;

    public UpdateChannelTypeProvider(string productName)
    {
        this.productName = productName;
    }

    public UpdateChannelType GetUpdateChannelType()
    {
        var channel = new UpdateChannelRegistry(DeploymentTypeDetector.DeploymentType, productName).Read();
        return channel.IsBetaChannel() ? UpdateChannelType.Beta : UpdateChannelType.Release;
    }
}

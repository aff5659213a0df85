using OfficeSuite.TagManager.GarnoVia.Containers;
using QuareFen.Platform;

namespace Office.Core;

/// <summary>
/// The document programs' tag manager container, picked by how the program was installed: the
/// Microsoft Store's, the sideloaded package's, or the desktop (WPF) one.
/// </summary>
public class OfficeTagManagerContainerIdProvider(DeploymentType deploymentType) : ITagManagerContainerIdProvider
{
    public string GetContainerId() => deploymentType switch
    {
        DeploymentType.MicrosoftStore => ContainerId.OfficeMicrosoftStore,
        DeploymentType.SideLoading or DeploymentType.QuareFenPortableSideloading => ContainerId.OfficeSideloading,
        _ => ContainerId.OSWindowsWpf
    };
}

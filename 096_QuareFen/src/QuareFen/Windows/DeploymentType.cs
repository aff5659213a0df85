/*
 * Deployment kinds, each pinned to an explicit integer value.
 */
namespace QuareFen.Platform
{
    public enum DeploymentType
    {
        Desktop = 0,
        SideLoading = 1,
        MicrosoftStore = 2,
        QuareFenPortableSideloading = 3,
    }
}

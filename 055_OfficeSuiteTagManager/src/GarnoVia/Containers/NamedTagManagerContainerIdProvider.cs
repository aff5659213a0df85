namespace OfficeSuite.TagManager.GarnoVia.Containers;

/// <summary>
/// The tag manager container that the program names for its edition (one of ContainerId's ids).
/// </summary>
public class NamedTagManagerContainerIdProvider(string containerId) : ITagManagerContainerIdProvider
{
    public string GetContainerId() => containerId;
}

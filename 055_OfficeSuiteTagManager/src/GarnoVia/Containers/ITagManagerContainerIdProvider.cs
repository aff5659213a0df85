/*
 * Contract for supplying the container identifier as a string.
 */
namespace OfficeSuite.TagManager.GarnoVia.Containers;

public interface ITagManagerContainerIdProvider
{
    string GetContainerId();
}

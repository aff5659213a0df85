/*
 * Try-pattern contract: reports whether a container version exists and returns it through out.
 */
namespace OfficeSuite.TagManager.GarnoVia.Types;

public interface ITagManagerContainerSource
{
    bool TryGetContainerVersion(out long versionId);
}

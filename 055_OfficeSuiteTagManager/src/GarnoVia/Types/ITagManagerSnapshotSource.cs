/*
 * Takes reader snapshots, optionally with one data layer key and value.
 */
namespace OfficeSuite.TagManager.GarnoVia.Types;

public interface ITagManagerSnapshotSource
{
    ITagManagerReader TakeSnapshot();

    ITagManagerReader TakeSnapshot(string? dataLayerKey, string? dataLayerValue);
}

/*
 * Contract for loading tag manager configuration from a named file.
 */
using OfficeSuite.TagManager.GarnoVia.Serialization;

namespace OfficeSuite.TagManager.GarnoVia.Fetch;

public interface ITagManagerLoader
{
    TagManagerConfigJson Load(string fileName);
}

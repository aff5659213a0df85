/*
 * Exposes a read-only pair of strings, a key and a value.
 */
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IEntityMetadata
    {
        string Key { get; }

        string Value { get; }
    }

}

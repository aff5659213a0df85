/*
 * Exposes a read-only Name string.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface INamedObject
    {
        string Name { get; }
    }
}

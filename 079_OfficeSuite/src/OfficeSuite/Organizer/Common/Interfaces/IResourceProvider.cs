/*
 * Looks up a string by its key.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IResourceProvider
    {
        string GetString(string key);
    }
}

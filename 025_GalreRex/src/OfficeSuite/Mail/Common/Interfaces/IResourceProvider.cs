/*
 * Looks up a string resource by its key.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IResourceProvider
    {
        string GetString(string key);
    }
}

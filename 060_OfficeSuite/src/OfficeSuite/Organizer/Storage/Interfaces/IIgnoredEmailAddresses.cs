/*
 * Checks membership either by email alone or by display name together with email.
 */
namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IIgnoredEmailAddresses
    {
        bool Contains(string emailAddress);

        bool Contains(string displayName, string emailAddress);
    }
}

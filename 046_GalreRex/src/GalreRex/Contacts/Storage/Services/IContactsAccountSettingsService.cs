/*
 * Contacts account settings contract exposing the set of read-only folders as strings.
 */
namespace OfficeSuite.Contacts.Storage.Services;

public interface IContactsAccountSettingsService
{
    ISet<string> ReadonlyFolders { get; }
}

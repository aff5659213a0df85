using OfficeSuite.Organizer.Core.Credentials;

namespace OfficeSuite.Contacts.Core.Credentials
{
    /// <summary>
    /// The user name and password of one contacts account.
    /// </summary>
    public interface IContactsAccountCredentials : IAccountCredentials
    {
    }
}

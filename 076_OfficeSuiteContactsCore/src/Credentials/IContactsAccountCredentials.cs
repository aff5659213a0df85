namespace OfficeSuite.Contacts.Core.Credentials
{
    /// <summary>
    /// The user name and password of one contacts account.
    /// </summary>
    public interface IContactsAccountCredentials
    {
        string Username { get; }

        string Password { get; }

        void SaveCredentials(string username, string password);

        void DeleteCredentials();
    }
}

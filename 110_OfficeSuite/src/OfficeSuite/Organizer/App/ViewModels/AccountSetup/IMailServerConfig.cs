/*
 * Read-only address, port and username that MailServerValidator's shared rules check.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public interface IMailServerConfig
    {
        string ServerAddress { get; }
        int ServerPort { get; }
        string Username { get; }
    }
}

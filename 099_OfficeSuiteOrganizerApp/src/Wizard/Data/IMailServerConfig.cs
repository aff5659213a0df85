/*
 * Exposes the read-only server address, port and user name for one mail server.
 */
namespace OfficeSuite.Organizer.App.Wizard.Data
{
    public interface IMailServerConfig
    {
        string ServerAddress { get; }

        int ServerPort { get; }

        string Username { get; }
    }
}

/*
 * Gives a mail server's address, port and username, read-only.
 */
namespace OfficeSuite.Organizer.App.Wizard.Data;

public interface IMailServerConfig
{
	string ServerAddress { get; }

	int ServerPort { get; }

	string Username { get; }
}

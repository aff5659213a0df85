/*
 * Exposes a mail server's address, port and username, all as read-only properties.
 */
namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
	public interface IMailServerConfig
	{
		string ServerAddress { get; }

		int ServerPort { get; }

		string Username { get; }
	}
}

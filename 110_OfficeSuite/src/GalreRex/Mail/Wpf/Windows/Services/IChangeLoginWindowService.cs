/*
 * Declares two awaitable login dialogs, a general one and a Gmail one, each taking an account and
 * a connection type.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
	using System.Threading.Tasks;
	using GalreRex.Mail.Core;
	using GalreRex.Mail.Common.Enums;

	public interface IChangeLoginWindowService
	{
		Task<bool?> ShowDialog(IMailAccount mailAccount, ConnectionType connectionType);
		Task<bool?> ShowGmailDialog(IMailAccount mailAccount, ConnectionType connectionType);
	}
}

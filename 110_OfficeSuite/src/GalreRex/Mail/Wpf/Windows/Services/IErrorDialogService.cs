/*
 * Declares an awaitable error dialog whose title and message arrive as key strings.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
	using System.Threading.Tasks;

	public interface IErrorDialogService
	{
		Task ShowDialog(string errorTitleKey, string errorMessageKey);
	}
}

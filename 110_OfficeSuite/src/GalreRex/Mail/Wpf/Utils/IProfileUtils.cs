/*
 * Declares profile helpers giving a WPF brush for an address and initials for a name.
 */
namespace GalreRex.Mail.Wpf.Utils
{
	using System.Windows.Media;

	public interface IProfileUtils
	{
		SolidColorBrush GetProfileColorBrush(string address);

		string ExtractInitialsFromName(string name);
	}
}

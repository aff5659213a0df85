/*
 * Declares showing a mail viewer window from a view context and a window context, given a parent
 * window.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
	using System.Windows;
	using GalreRex.Mail.Wpf.Core;

	public interface IMailViewerWindowService
	{
		void ShowMailViewerWindow(MailViewContext context, MailViewerWindowContext windowContext, Window parentWindow);
	}
}

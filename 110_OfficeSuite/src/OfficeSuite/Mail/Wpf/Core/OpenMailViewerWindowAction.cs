/*
 * Opens the mail viewer window for an OpenMailViewerWindowNotification, owned by the window
 * hosting the trigger's element. Requests without a MailViewContext are ignored, and no viewer
 * window context is passed, unlike opening an .eml file from the command line.
 */
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;
using OfficeSuite.Mail.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class OpenMailViewerWindowAction : TriggerAction<FrameworkElement>
	{
		public IMailViewerWindowService MailViewerWindowService { get; set; }

		protected override void Invoke(object parameter)
		{
			InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;

			if (args.Context is OpenMailViewerWindowNotification mailViewerNotification && mailViewerNotification.MailViewContext != null)
			{
				Window window = Window.GetWindow(AssociatedObject);
				MailViewerWindowService.ShowMailViewerWindow(mailViewerNotification.MailViewContext, null, window);
			}
		}
	}
}

/*
 * Trigger action for the compose interaction requests, opening the compose window owned by the
 * window that hosts its element. New-mail requests only open the window. Follow-up requests store
 * the service's result in the notification and then invoke the callback, so the requester reads
 * the outcome there.
 */
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;
using OfficeSuite.Mail.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.Core
{
	public class OpenComposeEmailWindowAction : TriggerAction<FrameworkElement>
	{
		public IComposeWindowService ComposeWindowService { get; set; }


		protected override void Invoke(object parameter)
		{
			InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;

			if (args.Context is ComposeNewMailNotification newMailContext)
			{
				Window window = Window.GetWindow(AssociatedObject);
				ComposeWindowService.ComposeNewMail(newMailContext.MailMessageDataContext, newMailContext.SourceAccount, window);
			}

			if (args.Context is ComposeFollowUpMailNotification followUpMailContext)
			{
				Window window = Window.GetWindow(AssociatedObject);
				bool result = ComposeWindowService.ComposeFollowUpMail(
					followUpMailContext.MailComposeType,
					followUpMailContext.MessageId,
					followUpMailContext.MailAccount,
					followUpMailContext.SourceAccount,
					window);

				followUpMailContext.Result = result;
				args.Callback();
			}

		}
	}
}

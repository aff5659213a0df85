/*
 * Builds the manual-setup/retry dialog for an interaction request. Title and text come from the
 * action's Title and Text unless the request's context is a Notification with non-empty values.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
	public class ShowManualSetupRetryDialogAction : ShowMessageBoxDialogAction<WizardManualSetupRetryDialog, WizardManualSetupRetryDialogResult>
	{
		protected override WizardManualSetupRetryDialog CreateDialog(InteractionRequestedEventArgs<WizardManualSetupRetryDialogResult> args)
		{
			string title = base.Title;
			string content = base.Text;
			Notification notification;
			// Each field is checked on its own: a Notification with an empty Title but a set
			// Content keeps the action's Title and shows the request's Content.
			if ((notification = args.Context as Notification) != null)
			{
				if (!string.IsNullOrEmpty(notification.Title))
				{
					title = notification.Title;
				}
				if (!string.IsNullOrEmpty(notification.Content))
				{
					content = notification.Content;
				}
			}
			return new WizardManualSetupRetryDialog
			{
				Title = title,
				Text = content,
				MessageBoxImage = (base.MessageBoxImage ?? default(QuareFen.Wpf.Dialogs.MessageBoxImage))
			};
		}
	}
}

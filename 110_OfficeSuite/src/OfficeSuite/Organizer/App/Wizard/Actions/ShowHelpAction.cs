/*
 * Builds the help dialog for an interaction request. Title and text come from the action's own
 * Title and Text unless the request's context is a Notification with non-empty values, each field
 * being replaced on its own. A missing icon falls back to the enum's default value.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
	public class ShowHelpAction : ShowMessageBoxDialogAction<WizardHelpDialog, WizardHelpDialogResult>
	{
		protected override WizardHelpDialog CreateDialog(InteractionRequestedEventArgs<WizardHelpDialogResult> args)
		{
			string title = base.Title;
			string content = base.Text;
			Notification notification;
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
			return new WizardHelpDialog
			{
				Title = title,
				Text = content,
				MessageBoxImage = (base.MessageBoxImage ?? default(QuareFen.Wpf.Dialogs.MessageBoxImage))
			};
		}
	}
}

using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
	public class ShowHelpAction : ShowMessageBoxDialogAction<WizardHelpDialog, WizardHelpDialogResult>
	{
		/// <summary>
		/// A Notification's non-empty title and content replace the configured ones. Any other
		/// context keeps the defaults.
		/// </summary>
		protected override WizardHelpDialog CreateDialog(InteractionRequestedEventArgs<WizardHelpDialogResult> args)
		{
			string text = base.Title;
			string text2 = base.Text;
			Notification notification;
			if ((notification = args.Context as Notification) != null)
			{
				if (!string.IsNullOrEmpty(notification.Title))
				{
					text = notification.Title;
				}
				if (!string.IsNullOrEmpty(notification.Content))
				{
					text2 = notification.Content;
				}
			}
			return new WizardHelpDialog
			{
				Title = text,
				Text = text2,
				MessageBoxImage = (base.MessageBoxImage ?? default(QuareFen.Wpf.Dialogs.MessageBoxImage))
			};
		}
	}
}

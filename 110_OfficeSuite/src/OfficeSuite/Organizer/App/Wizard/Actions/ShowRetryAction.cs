/*
 * Creates a fresh retry dialog for each request, ignoring the request's context and copying no
 * title, text or icon onto it.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
	public class ShowRetryAction : ShowMessageBoxDialogAction<WizardRetryDialog, WizardRetryDialogResult>
	{
		protected override WizardRetryDialog CreateDialog(InteractionRequestedEventArgs<WizardRetryDialogResult> args)
		{
			return new WizardRetryDialog();
		}
	}
}

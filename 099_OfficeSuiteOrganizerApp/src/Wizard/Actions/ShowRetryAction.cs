/*
 * Shows the wizard retry dialog for an interaction request. The dialog is created with none of the
 * request's context and none of the action's Title or Text applied.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
    /// <summary>
    /// An action to display a modal Retry window.
    /// </summary>
    public class ShowRetryAction : ShowMessageBoxDialogAction<WizardRetryDialog, WizardRetryDialogResult>
    {
        protected override WizardRetryDialog CreateDialog(InteractionRequestedEventArgs<WizardRetryDialogResult> args)
        {
            return new WizardRetryDialog();
        }
    }
}

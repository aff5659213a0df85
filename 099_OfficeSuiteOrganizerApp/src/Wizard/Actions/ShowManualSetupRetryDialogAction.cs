/*
 * Builds the wizard's manual-setup retry dialog in the same way as the help action. The action's
 * Title and Text are the starting values, and a Notification context overrides each field only
 * when its own value is non-empty.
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
            var title = Title;
            var text = Text;
            if (args.Context is Notification notification)
            {
                // Example: a Notification with an empty Title and the Content "X" keeps the
                // action's Title but shows "X" as the text.
                if (!string.IsNullOrEmpty(notification.Title))
                {
                    title = notification.Title;
                }

                if (!string.IsNullOrEmpty(notification.Content))
                {
                    text = notification.Content;
                }
            }

            return new WizardManualSetupRetryDialog
            {
                Title = title,
                Text = text,
                MessageBoxImage = MessageBoxImage.GetValueOrDefault()
            };
        }

    }
}

/*
 * Builds the wizard help dialog for an interaction request. Title and text start from the action's
 * own Title and Text. A Notification context replaces each one only where it carries a non-empty
 * value. An unset MessageBoxImage becomes the enum's default value.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Actions
{
    /// <summary>
    /// An action to display a modal Help window.
    /// </summary>
    public class ShowHelpAction : ShowMessageBoxDialogAction<WizardHelpDialog, WizardHelpDialogResult>
    {
        protected override WizardHelpDialog CreateDialog(InteractionRequestedEventArgs<WizardHelpDialogResult> args)
        {
            var title = Title;
            var text = Text;
            // Any other context, including null, keeps both of the action's values.
            if (args.Context is Notification notification)
            {
                if (!string.IsNullOrEmpty(notification.Title))
                {
                    title = notification.Title;
                }

                if (!string.IsNullOrEmpty(notification.Content))
                {
                    text = notification.Content;
                }
            }

            return new WizardHelpDialog
            {
                Title = title,
                Text = text,
                MessageBoxImage = MessageBoxImage.GetValueOrDefault(),
            };
        }
    }
}

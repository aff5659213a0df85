/*
 * Choices from the wizard's help dialog; Cancel is zero and therefore the default.
 */
namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
    public enum WizardHelpDialogResult
    {
        Cancel,
        NeedHelp,
        Retry,
    }
}

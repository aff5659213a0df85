/*
 * Two-way retry dialog choice; Cancel is zero and therefore the default.
 */
namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
    public enum WizardRetryDialogResult
    {
        Cancel,
        Retry,
    }
}

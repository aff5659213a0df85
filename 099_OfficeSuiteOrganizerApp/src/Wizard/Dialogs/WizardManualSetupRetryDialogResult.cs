/*
 * Retry dialog choices that also offer manual setup; Cancel is the zero default.
 */
namespace OfficeSuite.Organizer.App.Wizard.Dialogs
{
    public enum WizardManualSetupRetryDialogResult
    {
        Cancel,
        ManualSetup,
        Retry,
    }
}

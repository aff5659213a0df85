/*
 * Creates an AccountWizardWindow, so callers need not construct the window themselves.
 */
namespace OfficeSuite.Organizer.App.Windows.Services
{
    public interface IAccountWizardWindowFactory
    {
        Wizard.Windows.AccountWizardWindow CreateAccountWizardWindow();
    }
}

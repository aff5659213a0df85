/*
 * Builds the account wizard window that AddAccountAction opens modally.
 */
using OfficeSuite.Organizer.App.Wizard.Windows;

namespace OfficeSuite.Organizer.App.Windows.Services;

public interface IAccountWizardWindowFactory
{
	AccountWizardWindow CreateAccountWizardWindow();
}

/*
 * Creates an ImportWizardWindow, so callers need not construct the window themselves.
 */
using OfficeSuite.Organizer.App.ImportWizard.Windows;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public interface IImportWizardWindowFactory
    {
        ImportWizardWindow CreateImportWizardWindow();
    }
}

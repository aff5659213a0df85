/*
 * Exposes a read-only PerformClose flag for a wizard view model.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public interface IAccountWizardViewModel
    {
        bool PerformClose { get; }
    }
}

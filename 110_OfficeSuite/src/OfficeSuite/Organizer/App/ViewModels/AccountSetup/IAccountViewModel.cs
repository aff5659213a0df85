/*
 * Navigation contract for a view model that can go Back or Continue.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    public interface IAccountViewModel
    {
        void Back();
        void Continue();
    }
}

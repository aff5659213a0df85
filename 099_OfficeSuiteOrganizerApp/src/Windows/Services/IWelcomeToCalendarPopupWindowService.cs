/*
 * Shows the welcome-to-calendar popup through a synchronous ShowDialog call.
 */
namespace OfficeSuite.Organizer.App.Windows.Services
{
    public interface IWelcomeToCalendarPopupWindowService
    {
        void ShowDialog();
    }
}

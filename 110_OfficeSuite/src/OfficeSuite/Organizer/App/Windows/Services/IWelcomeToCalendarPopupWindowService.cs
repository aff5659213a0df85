/*
 * Shows the welcome-to-calendar popup window as a dialog.
 */
namespace OfficeSuite.Organizer.App.Windows.Services;

public interface IWelcomeToCalendarPopupWindowService
{
	void ShowDialog();
}

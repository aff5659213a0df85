/*
 * Tries to send the wizard-completed analytics event and returns a success flag.
 */
namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IAccountWizardAnalyticsService
{
	bool TrySendWizardCompletedAnalyticsEvent(AccountWizardContext context, AccountWizardPage currentPage, bool accountAdded);
}

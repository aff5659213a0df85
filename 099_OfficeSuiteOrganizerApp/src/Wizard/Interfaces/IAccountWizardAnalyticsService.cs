/*
 * Sends a wizard-completed event with the current page and whether an account was added.
 */
namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IAccountWizardAnalyticsService
{
    bool TrySendWizardCompletedAnalyticsEvent(AccountWizardContext context, AccountWizardPage currentPage, bool accountAdded);
}

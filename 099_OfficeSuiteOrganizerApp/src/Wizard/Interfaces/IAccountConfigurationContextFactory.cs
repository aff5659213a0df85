/*
 * Builds an AccountConfigurationContext from the account wizard's AccountWizardContext.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces
{
    public interface IAccountConfigurationContextFactory
    {
        AccountConfigurationContext CreateAccountContext(AccountWizardContext context);
    }
}

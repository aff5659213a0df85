using OfficeSuite.Organizer.Configuration;
using QuareFen.OfficeSuiteAccount;
using QuareFen.Office;
using QuareFen.UserServices;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Definitions;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IExchangeAccountWizardContextService
{
    /// <summary>
    /// serverAddress is optional and defaults to null.
    /// </summary>
    void SetMailSettings(AccountWizardContext context, bool useOAuth, string serverAddress = null);

    /// <summary>
    /// Fills calendar and contacts settings, using OAuth or not.
    /// </summary>
    void SetCalendarAndContactsSettings(AccountWizardContext context, bool useOAuth);
}

/*
 * Fills an AccountWizardContext with Graph settings through two calls: mail settings, with an
 * optional server address that defaults to null, and calendar and contacts settings. Each call
 * takes a useOAuth flag.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IGraphAccountWizardContextService
{
    void SetMailSettings(AccountWizardContext context, bool useOAuth, string serverAddress = null);

    void SetCalendarAndContactsSettings(AccountWizardContext context, bool useOAuth);
}

/*
 * Fills the wizard context for an Exchange account. SetMailSettings must run before
 * SetCalendarAndContactsSettings, which reads the mail server address from context.MailSettings
 * and reuses it as the calendar and contacts host.
 */
using System.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services;

internal class ExchangeAccountWizardContextService : IExchangeAccountWizardContextService
{
	/// <summary>
	/// Used as the server address when SetMailSettings is given none.
	/// </summary>
	private static string ExchangeOffice365Url = "https://outlook.office365.com/EWS/Exchange.asmx";

	public void SetMailSettings(AccountWizardContext context, bool useOAuth, string serverAddress = null)
	{
		MailConnectionSettings mailSettings = new MailConnectionSettings(new ExchangeServerSettings(serverAddress ?? ExchangeOffice365Url, null), true, useOAuth, Enumerable.Empty<string>(), true);
		// One settings object serves as both incoming and outgoing, so a change to one side, such
		// as an autodiscovered address, shows on both.
		context.MailSettings = new MailConnectionSettingsPair(mailSettings, mailSettings);
	}

	public void SetCalendarAndContactsSettings(AccountWizardContext context, bool useOAuth)
	{
		context.CalendarHostData = new CalendarHostData
		{
			SupportsOAuth = useOAuth,
			CalendarHost = context.MailSettings.IncomingSettings.ServerSettings.ServerAddress,
			RequiresCredentials = true,
			RequiresDomain = true,
			SupportsFolderManipulation = true,
			ServerType = CalendarAccountType.Exchange
		};
		context.ContactsHostData = new ContactsHostData(context.MailSettings.IncomingSettings.ServerSettings.ServerAddress, false, false, useOAuth, true, null, null, 3, 3, null, false, ContactsAccountType.Exchange);
		// Without OAuth, calendar and contacts reuse the incoming mail credentials.
		if (!useOAuth)
		{
			context.CalendarPersonalData.UserName = context.MailPersonalData.Credentials.IncomingCredentials.Username;
			context.CalendarPersonalData.Password = context.MailPersonalData.Credentials.IncomingCredentials.Password;
			context.ContactsUsername = context.MailPersonalData.Credentials.IncomingCredentials.Username;
		}
		// Marking calendar authentication done and explicit credentials unneeded stops the page
		// strategy from routing AutomaticSetup to CalendarCredentials.
		context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
		context.CalendarPersonalData.RequiresExplicitCredentials = false;
	}
}

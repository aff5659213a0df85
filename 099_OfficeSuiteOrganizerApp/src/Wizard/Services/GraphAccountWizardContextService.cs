/*
 * Fills the wizard context for an account reached through the Graph endpoint. It works like the
 * Exchange variant but uses Graph server settings and Graph calendar and contacts account types.
 * SetMailSettings must run first, since SetCalendarAndContactsSettings takes the calendar and
 * contacts host from context.MailSettings.
 */
using System.Linq;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Common.Enums;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services;

internal class GraphAccountWizardContextService : IGraphAccountWizardContextService
{
	/// <summary>
	/// Default mail server address when none is given.
	/// </summary>
	private static string GraphEndpointUrl = "https://graph.microsoft.com/v1.0";

	public void SetMailSettings(AccountWizardContext context, bool useOAuth, string serverAddress = null)
	{
		MailConnectionSettings mailSettings = new MailConnectionSettings(new GraphServerSettings(serverAddress ?? GraphEndpointUrl, null), true, useOAuth, Enumerable.Empty<string>(), true);
		// The same settings instance serves as both the incoming and the outgoing side.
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
			ServerType = CalendarAccountType.Graph
		};
		context.ContactsHostData = new ContactsHostData(context.MailSettings.IncomingSettings.ServerSettings.ServerAddress, false, false, useOAuth, true, null, null, 3, 3, null, false, ContactsAccountType.Graph);
		// Credentials are copied from the incoming mail side only without OAuth; calendar
		// authentication is then marked done and explicit calendar credentials unneeded in either
		// case.
		if (!useOAuth)
		{
			context.CalendarPersonalData.UserName = context.MailPersonalData.Credentials.IncomingCredentials.Username;
			context.CalendarPersonalData.Password = context.MailPersonalData.Credentials.IncomingCredentials.Password;
			context.ContactsUsername = context.MailPersonalData.Credentials.IncomingCredentials.Username;
		}
		context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
		context.CalendarPersonalData.RequiresExplicitCredentials = false;
	}
}

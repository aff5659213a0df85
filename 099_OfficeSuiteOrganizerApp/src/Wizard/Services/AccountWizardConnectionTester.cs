/*
 * Runs the wizard's connection and authentication checks against mail, calendar and contacts
 * servers. Mail checks pick a tester per server type through the injected factory and test the
 * incoming side first, testing outgoing only when incoming succeeds, so the result is the first
 * failure or else the outgoing result. The single-settings authentication check can run Exchange
 * autodiscovery first and writes the discovered address back into the settings. It then
 * authenticates and, for Exchange without OAuth, verifies the server version. Calendar and
 * contacts checks choose an OAuth or basic test from their host data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Exchange.AutoDiscover;
using ConnectionTestResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult;

namespace OfficeSuite.Organizer.App.Wizard.Services;

internal class AccountWizardConnectionTester : IAccountWizardConnectionTester
{
	private readonly ICalendarConnectionTester calendarConnectionTester;

	private readonly IContactsConnectionTester contactsConnectionTester;

	/// <summary>
	/// Maps a server type to its connection tester; it is called separately for each leg, so
	/// incoming and outgoing settings can use different testers.
	/// </summary>
	private readonly Func<ServerType, IConnectionTester> connectionTesterFactory;

	private readonly IExchangeAutoDiscoverService exchangeAutoDiscoverService;

	public AccountWizardConnectionTester(ICalendarConnectionTester calendarConnectionTester, IContactsConnectionTester contactsConnectionTester, Func<ServerType, IConnectionTester> connectionTesterFactory, IExchangeAutoDiscoverService exchangeAutoDiscoverService)
	{
		this.calendarConnectionTester = calendarConnectionTester;
		this.contactsConnectionTester = contactsConnectionTester;
		this.connectionTesterFactory = connectionTesterFactory;
		this.exchangeAutoDiscoverService = exchangeAutoDiscoverService;
	}

	public async Task<ConnectionTestResult> TestMailConnection(MailConnectionSettingsPair settingsPair, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
	{
		ConnectionTestResult result = await connectionTesterFactory(settingsPair.IncomingSettings.ServerSettings.ServerType).TestConnectAsync(settingsPair.IncomingSettings, ignoredCertificates, cancellationToken);
		if (result.IsSuccessful)
		{
			result = await connectionTesterFactory(settingsPair.OutgoingSettings.ServerSettings.ServerType).TestConnectAsync(settingsPair.OutgoingSettings, ignoredCertificates, cancellationToken);
		}
		return result;
	}

	/// <summary>
	/// Delegates each leg to the single-settings overload below, so autodiscovery and version
	/// checks apply to incoming and outgoing in turn; outgoing is skipped after an incoming
	/// failure.
	/// </summary>
	public async Task<ConnectionTestResult> TestMailAuthentication(MailConnectionSettingsPair settingsPair, MailCredentialsPair mailCredentialsPair, IEnumerable<string> certificates, CancellationToken cancellationToken)
	{
		ConnectionTestResult incomingTestResult = await TestMailAuthentication(settingsPair.IncomingSettings, mailCredentialsPair.IncomingCredentials, certificates, cancellationToken);
		if (incomingTestResult.IsSuccessful)
		{
			incomingTestResult = await TestMailAuthentication(settingsPair.OutgoingSettings, mailCredentialsPair.OutgoingCredentials, certificates, cancellationToken);
		}
		return incomingTestResult;
	}

	public async Task<ConnectionTestResult> TestMailAuthentication(MailConnectionSettings mailSettings, MailCredentials mailCredentials, IEnumerable<string> certificates, CancellationToken cancellationToken)
	{
		AutoDiscoverResult autoDiscoverResult = null;
		// Autodiscovery runs only for Exchange settings that have no server address yet, using the
		// credentials passed for this leg.
		if (mailSettings.ServerSettings.ServerType == ServerType.MSExchange && string.IsNullOrEmpty(mailSettings.ServerSettings.ServerAddress))
		{
			autoDiscoverResult = await exchangeAutoDiscoverService.AutoDiscoverAsync(mailCredentials.Username, mailCredentials.Password, mailSettings.SupportsOAuth, certificates, cancellationToken);
			// The discovered address replaces the stored one in place, so the caller's settings
			// object and the authentication call below both see it; an empty or unchanged address
			// is left alone.
			if (autoDiscoverResult.IsSuccessful && mailSettings.ServerSettings is ExchangeServerSettings exchangeServerSettings && !string.IsNullOrEmpty(autoDiscoverResult.ServerAddress) && exchangeServerSettings.ServerAddress != autoDiscoverResult.ServerAddress)
			{
				exchangeServerSettings.UpdateServerAddress(autoDiscoverResult.ServerAddress);
			}
		}
		// Starts as failed, so a failed autodiscovery returns failure without any authentication
		// attempt.
		ConnectionTestResult connectionTestResult = ConnectionTestResult.CreateFailed();
		// The object cast compares by reference, bypassing any equality operator the result type
		// defines.
		if ((object)autoDiscoverResult == null || autoDiscoverResult.IsSuccessful)
		{
			connectionTestResult = await connectionTesterFactory(mailSettings.ServerSettings.ServerType).TestAuthenticateAsync(mailSettings, mailCredentials.Username, mailCredentials.Password, certificates, cancellationToken);
			if (connectionTestResult.IsSuccessful && mailSettings.ServerSettings.ServerType == ServerType.MSExchange && !mailSettings.SupportsOAuth)
			{
				// A successful login becomes a failure flagged as an unsupported server version
				// when the version check rejects the server; OAuth Exchange skips this check.
				bool isSupportedVersion = exchangeAutoDiscoverService.CheckServerVersion(mailSettings.ServerSettings.ServerAddress, mailCredentials.Username, mailCredentials.Password, certificates, cancellationToken);
				if (!isSupportedVersion)
				{
					connectionTestResult = ConnectionTestResult.CreateFailed();
					connectionTestResult.IsUnsupportedServerVersion = !isSupportedVersion;
				}
			}
		}
		// The autodiscovered display name is copied even when autodiscovery or authentication
		// failed.
		if ((object)autoDiscoverResult != null && !string.IsNullOrEmpty(autoDiscoverResult.DisplayName))
		{
			connectionTestResult.DisplayName = autoDiscoverResult.DisplayName;
		}
		return connectionTestResult;
	}

	public async Task<OfficeSuite.Calendar.Common.DataTransfer.ConnectionTestResult> TestCalendarAuthentication(CalendarHostData hostData, string username, string password, CancellationToken cancellationToken)
	{
		OfficeSuite.Calendar.Common.DataTransfer.ConnectionTestResult connectionTestResult = null;
		// OAuth is chosen only when host data exists and supports it; in that case the password
		// argument is what the OAuth test receives.
		if (hostData?.SupportsOAuth ?? false)
		{
			connectionTestResult = await calendarConnectionTester.TestOAuthConnection(hostData.CalendarHost, password, cancellationToken);
		}
		else
		{
			connectionTestResult = await calendarConnectionTester.TestBasicConnection(hostData.CalendarHost, username, password, cancellationToken);
		}
		return connectionTestResult;
	}

	public async Task<OfficeSuite.Contacts.Common.DataTransfer.ConnectionTestResult> TestContactsAuthentication(ContactsHostData hostData, string username, string password, CancellationToken cancellationToken)
	{
		OfficeSuite.Contacts.Common.DataTransfer.ConnectionTestResult connectionTestResult = null;
		if (hostData?.SupportsOAuth ?? false)
		{
			// For OAuth a {0} placeholder in the host is filled with the user name, so dav/{0}/
			// with user1 becomes dav/user1/; the basic test gets the host unchanged.
			string contactsHost = hostData?.ContactsHost?.Replace("{0}", username);
			connectionTestResult = await contactsConnectionTester.TestOAuthConnection(contactsHost, password, cancellationToken);
		}
		else
		{
			connectionTestResult = await contactsConnectionTester.TestBasicConnection(hostData.ContactsHost, username, password, cancellationToken);
		}
		return connectionTestResult;
	}
}

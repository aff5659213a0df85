/*
 * Tests connections and credentials for the account wizard, and each test can be cancelled through
 * a token. Mail has a connection-only test that takes certificates to ignore, plus two
 * authentication tests: one takes settings and credential pairs, the other a single settings and
 * credentials object. The calendar and contacts tests take host data with a plain username and
 * password. The file imports all three DataTransfer namespaces, and each defines a
 * ConnectionTestResult, so the return types are written in full.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IAccountWizardConnectionTester
{
	Task<OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult> TestMailConnection(MailConnectionSettingsPair settingsPair, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

	Task<OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult> TestMailAuthentication(MailConnectionSettingsPair settingsPair, MailCredentialsPair mailCredentialsPair, IEnumerable<string> certificates, CancellationToken cancellationToken);

	Task<OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult> TestMailAuthentication(MailConnectionSettings mailSettings, MailCredentials mailCredentials, IEnumerable<string> certificates, CancellationToken cancellationToken);

	Task<OfficeSuite.Calendar.Common.DataTransfer.ConnectionTestResult> TestCalendarAuthentication(CalendarHostData hostData, string username, string password, CancellationToken cancellationToken);

	Task<OfficeSuite.Contacts.Common.DataTransfer.ConnectionTestResult> TestContactsAuthentication(ContactsHostData hostData, string username, string password, CancellationToken cancellationToken);
}

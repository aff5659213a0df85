/*
 * Tests server settings asynchronously for the account wizard: mail connection alone, mail
 * authentication, and calendar and contacts authentication. Aliases keep the three
 * ConnectionTestResult types apart. Every call takes a CancellationToken.
 */
using QuareFen.Core;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Core.Definitions;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MailConnectionTestResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult;
using CalendarConnectionTestResult = OfficeSuite.Calendar.Common.DataTransfer.ConnectionTestResult;
using ContactsConnectionTestResult = OfficeSuite.Contacts.Common.DataTransfer.ConnectionTestResult;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IAccountWizardConnectionTester
{
    /// <summary>
    /// Tests a settings pair with no credentials and passes along the list of certificates to
    /// ignore.
    /// </summary>
    Task<MailConnectionTestResult> TestMailConnection(MailConnectionSettingsPair settingsPair, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken);

    /// <summary>
    /// Authenticates a settings pair with a matching credentials pair and a certificate list.
    /// </summary>
    Task<MailConnectionTestResult> TestMailAuthentication(MailConnectionSettingsPair settingsPair, MailCredentialsPair mailCredentialsPair, IEnumerable<string> certificates, CancellationToken cancellationToken);

    /// <summary>
    /// Overload that takes a single settings object and credentials object instead of pairs.
    /// </summary>
    Task<MailConnectionTestResult> TestMailAuthentication(MailConnectionSettings mailSettings, MailCredentials mailCredentials, IEnumerable<string> certificates, CancellationToken cancellationToken);

    /// <summary>
    /// Calendar and contacts tests take host data plus a plain username and password rather than
    /// the mail credential types.
    /// </summary>
    Task<CalendarConnectionTestResult> TestCalendarAuthentication(CalendarHostData hostData, string username, string password, CancellationToken cancellationToken);

    Task<ContactsConnectionTestResult> TestContactsAuthentication(ContactsHostData hostData, string username, string password, CancellationToken cancellationToken);
}

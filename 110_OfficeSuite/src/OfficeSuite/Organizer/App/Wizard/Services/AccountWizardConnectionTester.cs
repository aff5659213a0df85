/*
 * Runs the account wizard's connectivity and login checks for mail, calendar and contacts servers.
 * For mail, the injected factory picks a protocol-specific tester by each settings object's server
 * type. Pair-based checks test the incoming side first and the outgoing side only after that
 * succeeds, so the returned result is either the first failure or the outgoing result. Calendar
 * and contacts checks choose between an OAuth test and a basic test from the host data, and
 * delegate to the injected calendar and contacts testers.
 */
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Calendar.Core.ServiceInterfaces;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ConnectionTestResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class AccountWizardConnectionTester : IAccountWizardConnectionTester
    {
        private readonly ICalendarConnectionTester calendarConnectionTester;
        private readonly IContactsConnectionTester contactsConnectionTester;
        /// <summary>
        /// Maps a server type to the tester for that protocol. It is invoked once per settings
        /// object being tested, so the incoming and outgoing sides of a pair can get different
        /// testers.
        /// </summary>
        private readonly Func<ServerType, IConnectionTester> connectionTesterFactory;

        public AccountWizardConnectionTester(
            ICalendarConnectionTester calendarConnectionTester,
            IContactsConnectionTester contactsConnectionTester,
            Func<ServerType, IConnectionTester> connectionTesterFactory)
        {
            this.calendarConnectionTester = calendarConnectionTester;
            this.contactsConnectionTester = contactsConnectionTester;
            this.connectionTesterFactory = connectionTesterFactory;
        }

        public async Task<ConnectionTestResult> TestMailConnection(MailConnectionSettingsPair settingsPair, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            var incomingConnectionTester = connectionTesterFactory.Invoke(settingsPair.IncomingSettings.ServerSettings.ServerType);

            var connectionResult = await incomingConnectionTester.TestConnectAsync(settingsPair.IncomingSettings, ignoredCertificates, cancellationToken);
            // The outgoing server is tested only when the incoming one connected. A failed
            // incoming result is returned unchanged, so the caller learns nothing about the
            // outgoing server in that case.
            if (connectionResult.IsSuccessful)
            {
                var outcommingConnectionTester = connectionTesterFactory.Invoke(settingsPair.OutgoingSettings.ServerSettings.ServerType);
                connectionResult = await outcommingConnectionTester.TestConnectAsync(settingsPair.OutgoingSettings, ignoredCertificates, cancellationToken);
            }

            return connectionResult;
        }

        public async Task<ConnectionTestResult> TestMailAuthentication(MailConnectionSettingsPair settingsPair, MailCredentialsPair mailCredentialsPair, IEnumerable<string> certificates, CancellationToken cancellationToken)
        {
            var testResult = await TestMailAuthentication(settingsPair.IncomingSettings, mailCredentialsPair.IncomingCredentials, certificates, cancellationToken);
            // This follows the same short-circuit as the connection test: outgoing credentials are
            // tried only after the incoming login succeeded, and otherwise the incoming failure is
            // returned.
            if (testResult.IsSuccessful)
            {
                testResult = await TestMailAuthentication(settingsPair.OutgoingSettings, mailCredentialsPair.OutgoingCredentials, certificates, cancellationToken);
            }

            return testResult;
        }

        /// <summary>
        /// Tests one server with one set of credentials, taking the username and password out of
        /// the credentials object. The settings provider calls this overload once per candidate, so
        /// each IMAP, POP3 or SMTP candidate is tried on its own.
        /// </summary>
        public async Task<ConnectionTestResult> TestMailAuthentication(MailConnectionSettings mailSettings, MailCredentials mailCredentials, IEnumerable<string> certificates, CancellationToken cancellationToken)
        {
            var connectionTester = connectionTesterFactory.Invoke(mailSettings.ServerSettings.ServerType);
            return await connectionTester.TestAuthenticateAsync(mailSettings, mailCredentials.Username, mailCredentials.Password, certificates, cancellationToken);
        }

        public async Task<Calendar.Common.DataTransfer.ConnectionTestResult> TestCalendarAuthentication(CalendarHostData hostData, string username, string password, CancellationToken cancellationToken)
        {
            Calendar.Common.DataTransfer.ConnectionTestResult connectionTestResult = null;

            // OAuth is used only when host data is present and reports OAuth support. In that
            // branch the password argument is handed to the OAuth test as its credential and the
            // username is not passed.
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

        public async Task<Contacts.Common.DataTransfer.ConnectionTestResult> TestContactsAuthentication(ContactsHostData hostData, string username, string password, CancellationToken cancellationToken)
        {
            Contacts.Common.DataTransfer.ConnectionTestResult connectionTestResult = null;

            if (hostData?.SupportsOAuth ?? false)
            {
                // For OAuth, the {0} placeholder in the host template is filled with the username;
                // for example, host/{0}/book with username ann becomes host/ann/book. The basic
                // branch below passes the host unchanged and sends the username separately.
                var hostUri = hostData?.ContactsHost?.Replace("{0}", username);
                connectionTestResult = await contactsConnectionTester.TestOAuthConnection(hostUri, password, cancellationToken);
            }
            else
            {
                connectionTestResult = await contactsConnectionTester.TestBasicConnection(hostData.ContactsHost, username, password, cancellationToken);
            }

            return connectionTestResult;
        }
    }
}

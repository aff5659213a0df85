/*
 * Finds mail server settings for the account wizard in two phases that share state.
 * GetConnectableSettingsAsync walks a fresh settings iterator and merges each step's candidates
 * into allConnectableSettings until there is both an incoming candidate (IMAP, else POP3) and an
 * SMTP candidate. GetAuthenticatableSettings then tests every accumulated candidate with the
 * user's credentials, concurrently per server type. If that yields neither a full pair nor an
 * authentication error, it keeps advancing the same iterator from where the first phase stopped.
 * If the second phase runs first, it starts from empty accumulated settings and the iterator
 * created in the constructor.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class MailConnectionSettingsProvider : IMailConnectionSettingsProvider
    {
        /// <summary>
        /// Replaced on every GetConnectableSettingsAsync call. GetAuthenticatableSettings and the
        /// two Default properties use whichever iterator was created last, at the position it was
        /// left at.
        /// </summary>
        private IMailConnectionSettingsIterator mailConnectionSettingsIterator;
        private readonly ILogger logger;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private readonly Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsIterator> mailConnectionSettingsIteratorFactory;
        private readonly EmailAddress emailAddress;
        private readonly MailConnectionSettingsPair settingsPair;

        /// <summary>
        /// Accumulates across steps and across calls: GetConnectableSettingsAsync adds to it
        /// without resetting it, and GetAuthenticatableSettings reads it as its first batch of
        /// candidates.
        /// </summary>
        private CurrentIteratorSettings allConnectableSettings = new CurrentIteratorSettings();

        public MailConnectionSettingsProvider(
            ILogger logger,
            Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsIterator> mailConnectionSettingsIteratorFactory,
            EmailAddress emailAddress,
            MailConnectionSettingsPair settingsPair,
            IAccountWizardConnectionTester accountWizardConnectionTester)
        {
            this.logger = logger;
            this.accountWizardConnectionTester = accountWizardConnectionTester;
            this.mailConnectionSettingsIteratorFactory = mailConnectionSettingsIteratorFactory;
            this.emailAddress = emailAddress;
            this.settingsPair = settingsPair;
            this.mailConnectionSettingsIterator = mailConnectionSettingsIteratorFactory(emailAddress, settingsPair);
        }

        public async Task<AccountWizardMailConfiguration> GetConnectableSettingsAsync(CancellationToken cancellationToken)
        {
            // The result starts as a failure with an empty message and no authentication-error
            // flag, so running out of candidates without finding a pair returns this failure.
            var result = new AccountWizardMailConfiguration
            {
                ConnectionResult = ConnectionTestResult.CreateFailed("", null, false)
            };

            mailConnectionSettingsIterator = mailConnectionSettingsIteratorFactory.Invoke(emailAddress, settingsPair);
            while (await mailConnectionSettingsIterator.TryGetNextConnectionSettingsAsync(cancellationToken))
            {
                var currentIteratorSettings = mailConnectionSettingsIterator.Current;

                allConnectableSettings = CurrentIteratorSettings.Union(allConnectableSettings, currentIteratorSettings);

                // IMAP is preferred: POP3 is used only while no IMAP candidate has been
                // accumulated. Only the first entry of each list is chosen here, and the rest stay
                // in the accumulator for the authentication phase.
                var incomingSettings = allConnectableSettings.ImapSettings.FirstOrDefault()
                    ?? allConnectableSettings.Pop3Settings.FirstOrDefault();
                var outgoingSettings = allConnectableSettings.SmtpSettings.FirstOrDefault();

                // Stops at the first step where both sides are available, which leaves the
                // iterator at that position for GetAuthenticatableSettings to resume from.
                if (incomingSettings != null && outgoingSettings != null)
                {
                    result.IncomingSettings = incomingSettings;
                    result.OutgoingSettings = outgoingSettings;
                    result.ConnectionResult = ConnectionTestResult.CreateSuccessful();
                    break;
                }
            }

            // A cancellation request overrides whatever was found, including a successful pair.
            if (cancellationToken.IsCancellationRequested)
            {
                result.ConnectionResult = ConnectionTestResult.CreateCancelled();
            }

            return result;
        }

        /// <summary>
        /// Tests all given candidates and returns those that either authenticated or failed with an
        /// authentication error. One task is started per server type. An exception from waiting on
        /// the tasks is logged, not rethrown.
        /// </summary>
        private async Task<IReadOnlyList<AuthenticationIterationResult>> FindAuthenticatableConnection(
            IEnumerable<MailConnectionSettings> connections,
            MailCredentials mailCredentials,
            IEnumerable<string> ignoredCertificates,
            CancellationToken cancellationToken)
        {
            var tasks = new List<Task<IReadOnlyList<AuthenticationIterationResult>>>();

            foreach (var serverTypeGroup in connections.GroupBy(x => x.ServerSettings.ServerType))
            {
                var connectionsForServerType = connections.Where(x => x.ServerSettings.ServerType == serverTypeGroup.Key);
                tasks.Add(GetAuthenticatableServerConfiguration(connectionsForServerType, mailCredentials, ignoredCertificates, cancellationToken));
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

            var results = new List<AuthenticationIterationResult>();

            if (!cancellationToken.IsCancellationRequested)
            {
                // Results are gathered in task order, which is the order in which server types
                // first appear in the input, not the order in which tasks finish. Once
                // cancellation has been requested, an empty list is returned.
                foreach (var task in tasks.Where(t => t.IsCompleted))
                {
                    var local = task.GetAwaiter().GetResult();
                    if (local != null)
                    {
                        results.AddRange(local);
                    }
                }
            }

            return results;
        }

        public async Task<AccountWizardMailConfiguration> GetAuthenticatableSettings(MailCredentialsPair mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            var result = new AccountWizardMailConfiguration
            {
                ConnectionResult = ConnectionTestResult.CreateFailed("", null, false)
            };

            var tempIteratorSettings = allConnectableSettings;
            var authenticationResult = new AuthenticationIterationResultPair();

            if (tempIteratorSettings != null)
            {
                // The accumulated IMAP, POP3 and SMTP candidates are tested together in one batch,
                // and the incoming credentials are passed for every server type in it.
                var authenticatableConnections = await FindAuthenticatableConnection(
                    tempIteratorSettings.ImapSettings.Union(tempIteratorSettings.Pop3Settings).Union(tempIteratorSettings.SmtpSettings),
                    mailCredentials.IncomingCredentials,
                    ignoredCertificates,
                    cancellationToken);

                // An IMAP result is preferred; POP3 is considered only when no IMAP candidate
                // produced a result.
                authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.IMAP);
                if (authenticationResult.IncomingResult == null)
                {
                    authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.POP3);
                }
                authenticationResult.OutgoingResult = GetConnectionResult(authenticatableConnections, ServerType.SMTP);
            }

            // Further candidates are pulled only while there is no complete pair and no
            // authentication error has been seen. An authentication error on either side ends the
            // loop immediately.
            while (!authenticationResult.ConnectionFound && !authenticationResult.HasAuthenticationErrors
                && await mailConnectionSettingsIterator.TryGetNextConnectionSettingsAsync(cancellationToken))
            {
                tempIteratorSettings = mailConnectionSettingsIterator.Current;

                var nextIterationResult = await FindAuthenticatableConnection(
                    tempIteratorSettings.ImapSettings.Union(tempIteratorSettings.Pop3Settings).Union(tempIteratorSettings.SmtpSettings),
                    mailCredentials.IncomingCredentials,
                    ignoredCertificates,
                    cancellationToken);

                // A side that already has a result keeps it, and only a missing side is filled
                // from the new batch. Results exist only for successes or authentication errors,
                // so a side holding an authentication-error result also counts as found.
                if (authenticationResult.IncomingResult == null || !authenticationResult.IncomingResult.ConnectionFound)
                {
                    authenticationResult.IncomingResult = GetConnectionResult(nextIterationResult, ServerType.IMAP);
                    if (authenticationResult.IncomingResult == null)
                    {
                        authenticationResult.IncomingResult = GetConnectionResult(nextIterationResult, ServerType.POP3);
                    }
                }

                if (authenticationResult.OutgoingResult == null || !authenticationResult.OutgoingResult.ConnectionFound)
                {
                    authenticationResult.OutgoingResult = GetConnectionResult(nextIterationResult, ServerType.SMTP);
                }
            }

            // Cancellation takes priority over success. The authentication-error check below runs
            // after both branches and overwrites either outcome.
            if (cancellationToken.IsCancellationRequested)
            {
                result.ConnectionResult = ConnectionTestResult.CreateCancelled();
            }
            else if (authenticationResult.ConnectionFound)
            {
                result.IncomingSettings = authenticationResult.IncomingResult.ConnectionSettings;
                result.OutgoingSettings = authenticationResult.OutgoingResult.ConnectionSettings;
                result.ConnectionResult = ConnectionTestResult.CreateSuccessful();
            }

            // Example: IMAP authenticated but SMTP reported an authentication error.
            // ConnectionFound is true, so success is set above, and then this block replaces it
            // with a failure flagged as an authentication error. The message is the incoming error
            // if non-null, else the outgoing error, else empty.
            if (authenticationResult.HasAuthenticationErrors)
            {
                var errorMessage = authenticationResult.IncomingResult?.ConnectionResult?.Error
                    ?? authenticationResult.OutgoingResult?.ConnectionResult?.Error ?? string.Empty;

                result.ConnectionResult = ConnectionTestResult.CreateFailed(errorMessage, null, true);
            }

            return result;
        }

        /// <summary>
        /// Returns the first result of the given server type in list order, or null when none
        /// matches.
        /// </summary>
        private AuthenticationIterationResult GetConnectionResult(
            IReadOnlyList<AuthenticationIterationResult> authenticatableConnections,
            ServerType serverType)
        {
            return authenticatableConnections
                .Where(x => x.ConnectionSettings.ServerSettings.ServerType == serverType)
                .FirstOrDefault();
        }

        public MailConnectionSettings DefaultIncomingSettings => mailConnectionSettingsIterator.DefaultIncomingSettings;
        public MailConnectionSettings DefaultOutgoingSettings => mailConnectionSettingsIterator.DefaultOutgoingSettings;

        /// <summary>
        /// Instances are created only for candidates that authenticated or failed with an
        /// authentication error, so every instance carries settings and counts as found.
        /// </summary>
        private class AuthenticationIterationResult
        {
            public MailConnectionSettings ConnectionSettings { get; set; }
            public ConnectionTestResult ConnectionResult { get; set; }
            public bool HasAuthenticationErrors => ConnectionResult?.IsAuthenticationError ?? false;
            public bool ConnectionFound => ConnectionSettings != null;
        }

        /// <summary>
        /// A pair counts as found only when both sides have a result, and an authentication error
        /// on either side marks the whole pair.
        /// </summary>
        private class AuthenticationIterationResultPair
        {
            public AuthenticationIterationResult IncomingResult { get; set; }
            public AuthenticationIterationResult OutgoingResult { get; set; }
            public bool HasAuthenticationErrors => (IncomingResult?.HasAuthenticationErrors ?? false)
                || (OutgoingResult?.HasAuthenticationErrors ?? false);
            public bool ConnectionFound => (IncomingResult?.ConnectionFound ?? false)
                && (OutgoingResult?.ConnectionFound ?? false);
        }

        /// <summary>
        /// Tests each candidate of one server type in its own Task.Run, so these logins run
        /// concurrently. Candidates that fail for reasons other than authentication map to null and
        /// are filtered out, and after cancellation the list is empty.
        /// </summary>
        private async Task<IReadOnlyList<AuthenticationIterationResult>> GetAuthenticatableServerConfiguration(
            IEnumerable<MailConnectionSettings> connections,
            MailCredentials mailCredentials,
            IEnumerable<string> ignoredCertificates,
            CancellationToken cancellationToken)
        {
            var tasks = new List<Task<AuthenticationIterationResult>>();
            foreach (var connection in connections)
            {
                tasks.Add(
                    Task.Run(async () =>
                    {
                        AuthenticationIterationResult result = null;
                        var authenticatableResult = await IsAuthenticatableServerConfiguration(connection, mailCredentials, ignoredCertificates, cancellationToken);
                        if (authenticatableResult.IsSuccessful || authenticatableResult.IsAuthenticationError)
                        {
                            result = new AuthenticationIterationResult
                            {
                                ConnectionSettings = connection,
                                ConnectionResult = authenticatableResult
                            };
                        }

                        return result;
                    })
                );
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

            var results = new List<AuthenticationIterationResult>();
            if (!cancellationToken.IsCancellationRequested)
            {
                results = tasks
                    .Where(t => t.IsCompleted)
                    .Select(t => t.GetAwaiter().GetResult())
                    .Where(x => x != null)
                    .ToList();
            }

            return results;
        }

        /// <summary>
        /// Any exception from the tester is logged and turned into a plain failure without the
        /// authentication-error flag. That candidate is then dropped instead of stopping the
        /// search.
        /// </summary>
        private async Task<ConnectionTestResult> IsAuthenticatableServerConfiguration(MailConnectionSettings connection, MailCredentials mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            var connectionTestResult = ConnectionTestResult.CreateFailed("", null, false);

            try
            {
                connectionTestResult = await accountWizardConnectionTester.TestMailAuthentication(connection, mailCredentials, ignoredCertificates, cancellationToken);
            }
            catch (Exception exception)
            {
                logger.LogException(exception);
            }

            return connectionTestResult;
        }
    }
}

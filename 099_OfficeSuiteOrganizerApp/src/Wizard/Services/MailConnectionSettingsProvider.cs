/*
 * Finds mail server settings for one email address in two stages, both driven by a settings
 * iterator made by an injected factory. GetConnectableSettingsAsync walks the iterator, unions
 * every candidate set into a shared field, and stops once both an incoming and an outgoing
 * candidate exist. GetAuthenticatableSettings then tests those gathered candidates with
 * credentials, running one concurrent batch per server type with one task per connection. If that
 * fails, it keeps advancing the same iterator to test new candidates. It therefore expects
 * GetConnectableSettingsAsync to run first. Graph and Exchange are preferred for both directions
 * over IMAP or POP3 incoming and SMTP outgoing.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Common.Extensions;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    internal class MailConnectionSettingsProvider : IMailConnectionSettingsProvider
    {
        #region Fields

        /// <summary>
        /// Replaced on each GetConnectableSettingsAsync call; GetAuthenticatableSettings keeps
        /// advancing whichever instance is current, picking up where the connectable search
        /// stopped.
        /// </summary>
        IMailConnectionSettingsIterator mailConnectionSettingsIterator;
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private readonly Func<EmailAddress, MailConnectionSettingsPair, IMailConnectionSettingsIterator> mailConnectionSettingsIteratorFactory;        
        private readonly EmailAddress emailAddress;
        private readonly MailConnectionSettingsPair settingsPair;
        /// <summary>
        /// Union of every candidate set seen by GetConnectableSettingsAsync; it is never reset, so
        /// sets from earlier calls stay in it and are all tested by GetAuthenticatableSettings.
        /// </summary>
        CurrentIteratorSettings allConnectableSettings = new CurrentIteratorSettings();

        #endregion

        #region Cstr Dstr

        public MailConnectionSettingsProvider(
            OfficeSuite.Framework.ILogger logger, 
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
            // Built here as well so DefaultIncomingSettings and DefaultOutgoingSettings have an
            // iterator before any search runs.
            this.mailConnectionSettingsIterator = mailConnectionSettingsIteratorFactory(emailAddress, settingsPair);
        }

        #endregion

        #region Functions

        public async Task<AccountWizardMailConfiguration> GetConnectableSettingsAsync(CancellationToken cancellationToken)
        {
            // Starting value is a plain (non-authentication) failure with an empty message; it is
            // returned when the iterator runs out before both directions have a candidate.
            var result = new AccountWizardMailConfiguration()
            {
                ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateFailed("", null, false)
            };

            // A fresh iterator restarts the candidate sequence from the beginning.
            this.mailConnectionSettingsIterator = this.mailConnectionSettingsIteratorFactory(this.emailAddress, this.settingsPair);
            while (await this.mailConnectionSettingsIterator.TryGetNextConnectionSettingsAsync(cancellationToken))
            {
                var currentIteratorSettings = this.mailConnectionSettingsIterator.Current;
                this.allConnectableSettings = CurrentIteratorSettings.Union(this.allConnectableSettings, currentIteratorSettings);

                // Preference order for incoming is Graph, Exchange, IMAP, then POP3, always picked
                // from the accumulated union. For example, if an earlier set gave IMAP and a later
                // one Exchange, Exchange wins.
                var incoming = this.allConnectableSettings.GraphSettings.FirstOrDefault()
                    ?? this.allConnectableSettings.ExchangeSettings.FirstOrDefault()
                    ?? this.allConnectableSettings.ImapSettings.FirstOrDefault()
                    ?? this.allConnectableSettings.Pop3Settings.FirstOrDefault();

                var outgoing = this.allConnectableSettings.GraphSettings.FirstOrDefault()
                    ?? this.allConnectableSettings.ExchangeSettings.FirstOrDefault()
                    ?? this.allConnectableSettings.SmtpSettings.FirstOrDefault();

                // Stops at the first point where both directions have a candidate; no connection
                // is tested here, so success only means candidates exist.
                if (incoming != null && outgoing != null)
                {
                    result.IncomingSettings = incoming;
                    result.OutgoingSettings = outgoing;
                    result.ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateSuccessful();
                    break;
                }
            }

            // Cancellation overrides everything, including a success found just before the token
            // was checked.
            if (cancellationToken.IsCancellationRequested)
            {
                result.ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateCancelled();
            }

            return result;
        }

        /// <summary>
        /// Tests the connections in parallel, one task per server type, each of which tests its
        /// connections concurrently. Results come back in group order, then input order within a
        /// group, because they are read from the task lists in creation order. That order is what
        /// GetConnectionResult's "first" relies on.
        /// </summary>
        async Task<IReadOnlyList<AuthenticationIterationResult>> FindAuthenticatableConnection(IEnumerable<MailConnectionSettings> connections, MailCredentials mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            var tasks = new List<Task<IReadOnlyList<AuthenticationIterationResult>>>();
            var serverTypeGrouping = connections.GroupBy(x => x.ServerSettings.ServerType);
            foreach (var serverTypeGroup in serverTypeGrouping)
            {
                var enumeratedConnections = connections.Where(x => x.ServerSettings.ServerType == serverTypeGroup.Key);
                tasks.Add(GetAuthenticatableServerConfiguration(enumeratedConnections, mailCredentials, ignoredCertificates, cancellationToken));
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            var successfulResults = new List<AuthenticationIterationResult>();

            // On cancellation an empty list is returned, even if some groups already finished.
            if (!cancellationToken.IsCancellationRequested)
            {
                foreach (var task in tasks.Where(t => t.IsCompleted))
                {
                    var result = task.GetAwaiter().GetResult();
                    if (result != null)
                    {
                        successfulResults.AddRange(result);
                    }
                }
            }

            return successfulResults;
        }

        public async Task<AccountWizardMailConfiguration> GetAuthenticatableSettings(
            MailCredentialsPair mailCredentials,
            IEnumerable<string> ignoredCertificates,
            CancellationToken cancellationToken)
        {
            var result = new AccountWizardMailConfiguration()
            {
                ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateFailed("", null, false)
            };

            // Begins with the candidates gathered by GetConnectableSettingsAsync before pulling
            // anything new from the iterator.
            var settings = this.allConnectableSettings;

            var authenticationResult = new AuthenticationIterationResultPair();
            if (settings != null)
            {
                var authenticatableConnections = await this.FindAuthenticatableConnection(
                    settings.ImapSettings
                        .Union(settings.Pop3Settings)
                        .Union(settings.SmtpSettings)
                        .Union(settings.ExchangeSettings)
                        .Union(settings.GraphSettings),
                    mailCredentials.IncomingCredentials,
                    ignoredCertificates,
                    cancellationToken);

                // A Graph or Exchange result serves both directions. For example, a batch with
                // Exchange and IMAP results gives the Exchange result as both incoming and
                // outgoing.
                authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.Graph)
                    ?? GetConnectionResult(authenticatableConnections, ServerType.Exchange);

                authenticationResult.OutgoingResult = GetConnectionResult(authenticatableConnections, ServerType.Graph)
                    ?? GetConnectionResult(authenticatableConnections, ServerType.Exchange);

                if (authenticationResult.IncomingResult == null)
                {
                    authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.Imap);
                    if (authenticationResult.IncomingResult == null)
                    {
                        authenticationResult.IncomingResult =
                            GetConnectionResult(authenticatableConnections, ServerType.Pop3);
                    }
                }

                if (authenticationResult.OutgoingResult == null)
                {
                    authenticationResult.OutgoingResult =
                        GetConnectionResult(authenticatableConnections, ServerType.Smtp);
                }
            }

            // Results carrying an authentication error still count as found, because they have
            // settings. So the loop ends when both directions have a result of either kind, when
            // any authentication error appears, or when the iterator is exhausted.
            while (!authenticationResult.ConnectionFound &&
                   !authenticationResult.HasAuthenticationErrors)
            {
                var hasNextSettings = await this.mailConnectionSettingsIterator.TryGetNextConnectionSettingsAsync(cancellationToken);
                if (!hasNextSettings)
                {
                    break;
                }

                // Unlike the first pass, only the iterator's newest set is tested here, not a
                // union with earlier ones.
                settings = this.mailConnectionSettingsIterator.Current;

                var authenticatableConnections = await FindAuthenticatableConnection(
                    settings.ImapSettings
                        .Union(settings.Pop3Settings)
                        .Union(settings.SmtpSettings)
                        .Union(settings.ExchangeSettings)
                        .Union(settings.GraphSettings),
                    mailCredentials.IncomingCredentials,
                    ignoredCertificates,
                    cancellationToken);

                if (authenticationResult.IncomingResult == null ||
                    !authenticationResult.IncomingResult.ConnectionFound)
                {
                    authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.Graph)
                        ?? GetConnectionResult(authenticatableConnections, ServerType.Exchange);

                    // A new Graph or Exchange result replaces the outgoing choice, even one
                    // already found. Otherwise the previous outgoing result, such as an earlier
                    // SMTP one, is kept.
                    authenticationResult.OutgoingResult = GetConnectionResult(authenticatableConnections, ServerType.Graph)
                        ?? GetConnectionResult(authenticatableConnections, ServerType.Exchange)
                        ?? authenticationResult.OutgoingResult;

                    if (authenticationResult.IncomingResult == null)
                    {
                        authenticationResult.IncomingResult = GetConnectionResult(authenticatableConnections, ServerType.Imap);
                        if (authenticationResult.IncomingResult == null)
                        {
                            authenticationResult.IncomingResult =
                                GetConnectionResult(authenticatableConnections, ServerType.Pop3);
                        }
                    }
                }

                // Runs after the block above, so an outgoing result still missing or not found is
                // retried from this batch's SMTP results.
                if (authenticationResult.OutgoingResult == null ||
                    !authenticationResult.OutgoingResult.ConnectionFound)
                {
                    authenticationResult.OutgoingResult =
                        GetConnectionResult(authenticatableConnections, ServerType.Smtp);
                }
            }

            // Precedence is cancelled first, then success; the authentication-error check below
            // can still override either.
            if (cancellationToken.IsCancellationRequested)
            {
                result.ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateCancelled();
            }
            else if (authenticationResult.ConnectionFound)
            {
                result.IncomingSettings = authenticationResult.IncomingResult.ConnectionSettings;
                result.OutgoingSettings = authenticationResult.OutgoingResult.ConnectionSettings;
                result.ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateSuccessful();
                // The display name comes only from the incoming test result.
                result.ConnectionResult.DisplayName = authenticationResult.IncomingResult.ConnectionResult.DisplayName;
            }

            if (authenticationResult.HasAuthenticationErrors)
            {
                // Takes the first non-null error, incoming before outgoing, else an empty string.
                // The unsupported-server flag is read from the incoming result only.
                var error = authenticationResult.IncomingResult?.ConnectionResult?.Error ??
                            authenticationResult.OutgoingResult?.ConnectionResult?.Error ?? string.Empty;

                result.ConnectionResult = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateFailed(error, null, true);
                result.ConnectionResult.IsUnsupportedServerVersion =
                    authenticationResult.IncomingResult?.ConnectionResult?.IsUnsupportedServerVersion ?? false;
            }

            return result;
        }

        /// <summary>
        /// Returns the earliest result of the given type in the list's order, or null when none has
        /// that type.
        /// </summary>
        private AuthenticationIterationResult GetConnectionResult(IReadOnlyList<AuthenticationIterationResult> authenticatableConnections, ServerType serverType)
        {
            return authenticatableConnections.Where(x => x.ConnectionSettings.ServerSettings.ServerType == serverType).FirstOrDefault();
        }

        class AuthenticationIterationResult
        {
            public MailConnectionSettings ConnectionSettings { get; set; }
            public OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult ConnectionResult { get; set; }
            /// <summary>
            /// A missing ConnectionResult counts as no authentication error.
            /// </summary>
            public bool HasAuthenticationErrors => ConnectionResult?.IsAuthenticationError ?? false;
            /// <summary>
            /// True whenever settings are attached, which includes results that failed
            /// authentication.
            /// </summary>
            public bool ConnectionFound => ConnectionSettings != null;
        }

        class AuthenticationIterationResultPair
        {
            public AuthenticationIterationResult IncomingResult { get; set; }
            public AuthenticationIterationResult OutgoingResult { get; set; }
            public bool HasAuthenticationErrors => (IncomingResult?.HasAuthenticationErrors ?? false) ||
                                                    (OutgoingResult?.HasAuthenticationErrors ?? false);
            /// <summary>
            /// Both directions must be found for the pair to count as found, while an
            /// authentication error in either direction is enough for HasAuthenticationErrors.
            /// </summary>
            public bool ConnectionFound => (IncomingResult?.ConnectionFound ?? false) &&
                                            (OutgoingResult?.ConnectionFound ?? false);
        }

        /// <summary>
        /// Read from the current iterator, so after GetConnectableSettingsAsync this reflects the
        /// iterator it created.
        /// </summary>
        public MailConnectionSettings DefaultIncomingSettings => this.mailConnectionSettingsIterator.DefaultIncomingSettings;

        public MailConnectionSettings DefaultOutgoingSettings => this.mailConnectionSettingsIterator.DefaultOutgoingSettings;

        /// <summary>
        /// Every connection is tested concurrently on the thread pool. Only successes and
        /// authentication errors are kept; other failures become null and are filtered out, and the
        /// list follows the input order.
        /// </summary>
        async Task<IReadOnlyList<AuthenticationIterationResult>> GetAuthenticatableServerConfiguration(IEnumerable<MailConnectionSettings> connections, MailCredentials mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            List<Task<AuthenticationIterationResult>> tasks = new List<Task<AuthenticationIterationResult>>();
            foreach (var connection in connections)
            {
                tasks.Add(Task.Run(async () =>
                {
                    AuthenticationIterationResult result = null;
                    var connectionResult = await this.IsAuthenticatableServerConfiguration(connection, mailCredentials, ignoredCertificates, cancellationToken);
                    if (connectionResult.IsSuccessful || connectionResult.IsAuthenticationError)
                    {
                        result = new AuthenticationIterationResult()
                        {
                            ConnectionSettings = connection,
                            ConnectionResult = connectionResult,
                        };
                    }
                    return result;
                }));
            }

            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            var successfulResults = new List<AuthenticationIterationResult>();
            if (!cancellationToken.IsCancellationRequested)
            {
                successfulResults = tasks
                    .Where(t => t.IsCompleted)
                    .Select(t => t.GetAwaiter().GetResult())
                    .Where(x => x != null)
                    .ToList();
            }

            return successfulResults;
        }

        /// <summary>
        /// Any exception from the tester is logged and replaced by a plain failure with an empty
        /// message and no authentication error. That failure is then dropped by the caller, so one
        /// failing connection doesn't fault its batch.
        /// </summary>
        async Task<OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult> IsAuthenticatableServerConfiguration(MailConnectionSettings connection, MailCredentials mailCredentials, IEnumerable<string> ignoredCertificates, CancellationToken cancellationToken)
        {
            var result = OfficeSuite.Mail.Common.DataTransfer.ConnectionTestResult.CreateFailed("", null, false);

            try
            {
                result = await accountWizardConnectionTester.TestMailAuthentication(connection, mailCredentials, ignoredCertificates, cancellationToken);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return result;
        }

        #endregion
    }
}

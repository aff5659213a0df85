/*
 * Yields candidate mail connection settings for the account wizard, one batch at a time. Each call
 * to TryGetNextConnectionSettingsAsync asks the next auto-configuration source, in list order, for
 * IMAP, POP3 and SMTP servers. On success it exposes them through Current, sorted into three
 * lists. Once every source is used up, the optional default settings are tried once, and they are
 * offered only after a live connection test passes. State is kept in a source index and a done
 * flag, so calls must be made one after another and the iterator cannot be rewound.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
    public class MailConnectionSettingsIterator : IMailConnectionSettingsIterator
    {
        private readonly IAutoConfigurationSourceExecutor autoConfigurationSourceExecutor;
        private readonly EmailAddress emailAddress;
        private readonly IReadOnlyList<IAutoConfigurationSource> autoConfigurationSources;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;

        /// <summary>
        /// supportsOAuth starts as false. It and the flag fields below are overwritten from the
        /// default settings when those are supplied.
        /// </summary>
        private bool supportsOAuth;
        /// <summary>
        /// Index of the next source to ask. It only grows, and a value equal to the source count
        /// means discovery is exhausted.
        /// </summary>
        private int currentSourceIndex;
        /// <summary>
        /// Set once the default-settings step has run, whether or not its test passed, so that step
        /// happens at most once.
        /// </summary>
        private bool defaultSettingsIterated = false;

        /// <summary>
        /// Each source is asked for these types in this order. SetCurrentFromExecutionResult walks
        /// the same array, so server types outside it are dropped.
        /// </summary>
        private readonly ServerType[] serverTypesToDiscover =
        {
            ServerType.IMAP,
            ServerType.Pop3,
            ServerType.Smtp
        };

        /// <summary>
        /// Applied to every discovered server, because a discovered result supplies only host, port
        /// and socket type. IMAP and POP3 use incomingServerRequiresDomain, SMTP uses
        /// outgoingServerRequiresDomain, and all of them share saveSent, supportsOAuth and
        /// excludeFolders.
        /// </summary>
        private bool incomingServerRequiresDomain = true;
        private bool outgoingServerRequiresDomain = true;
        private bool saveSent = true;
        private IEnumerable<string> excludeFolders = Enumerable.Empty<string>();

        public MailConnectionSettingsIterator(
            IAutoConfigurationSourceExecutor autoConfigurationSourceExecutor,
            EmailAddress emailAddress, MailConnectionSettingsPair defaultSettings,
            IReadOnlyList<IAutoConfigurationSource> autoConfigurationSources,
            IAccountWizardConnectionTester accountWizardConnectionTester
            )
        {
            this.autoConfigurationSourceExecutor = autoConfigurationSourceExecutor;
            this.emailAddress = emailAddress;
            this.autoConfigurationSources = autoConfigurationSources;
            this.accountWizardConnectionTester = accountWizardConnectionTester;

            // If available use the default settings as a fallback last chance connection
            if (defaultSettings != null)
            {
                this.incomingServerRequiresDomain = defaultSettings.IncomingSettings.ServerSettings.ServerRequiresDomain;
                this.outgoingServerRequiresDomain = defaultSettings.OutgoingSettings.ServerSettings.ServerRequiresDomain;
                this.saveSent = defaultSettings.IncomingSettings.SaveSent;
                this.supportsOAuth = defaultSettings.IncomingSettings.SupportsOAuth;
                this.excludeFolders = defaultSettings.IncomingSettings.ExcludeFolders;

                this.DefaultIncomingSettings = defaultSettings.IncomingSettings;
                this.DefaultOutgoingSettings = defaultSettings.OutgoingSettings;
            }
        }

        /// <summary>
        /// Returns false once cancellation is requested or all options are used up. A source that
        /// fails is passed over for the next one in the same call.
        /// </summary>
        public async Task<bool> TryGetNextConnectionSettingsAsync(CancellationToken cancellationToken)
        {
            var result = false;

            // A cancellation seen before starting returns false without moving the index or
            // marking the defaults as tried.
            if (cancellationToken.IsCancellationRequested)
                return result;

            // если еще остались источники, попросить следующий источник
            // иначе если настройки по умолчанию есть, попросить настройки по умолчанию
            if (this.currentSourceIndex < autoConfigurationSources.Count)
            {
                var executionResult = await this.autoConfigurationSourceExecutor.ExecuteAsync(
                    this.autoConfigurationSources[this.currentSourceIndex],
                    this.emailAddress,
                    this.serverTypesToDiscover,
                    cancellationToken);

                // Example with three sources where the second one fails. Call one takes source 0
                // and leaves the index at 1. Call two fails on source 1, moves to 2, recurses into
                // source 2 and returns true with the index at 3. Call three reaches the default
                // settings, and call four returns false.
                if (executionResult.IsSuccessful)
                {
                    SetCurrentFromExecutionResult(executionResult);

                    ++this.currentSourceIndex;

                    result = true;
                }
                else if (!executionResult.IsCancelled)
                {
                    ++this.currentSourceIndex;

                    // The recursion skips a run of failing sources within a single call. Its depth
                    // is bounded by the number of sources left.
                    result = await this.TryGetNextConnectionSettingsAsync(cancellationToken);
                }
            }
            else if (!this.defaultSettingsIterated)
            {
                if (this.HasDefaultSettings)
                {
                    // Unlike discovered settings, the defaults are offered only after a real
                    // connection test succeeds. If the test fails, the call returns false.
                    var connectionResult = await this.accountWizardConnectionTester.TestMailConnection(
                            new MailConnectionSettingsPair(this.DefaultIncomingSettings, this.DefaultOutgoingSettings),
                            Enumerable.Empty<string>(), cancellationToken);

                    if (connectionResult.IsSuccessful)
                    {
                        this.SetCurrentFromDefaultSettings();
                        result = true;
                    }
                }

                // Marked whether or not the test passed, so every later call returns false.
                this.defaultSettingsIterated = true;
            }

            return result;
        }

        private void SetCurrentFromExecutionResult(AutoConfigurationExecutionResult executionResult)
        {
            var incomingImapSettings = new List<MailConnectionSettings>();
            var incomingPop3Settings = new List<MailConnectionSettings>();
            var outgoingSettings = new List<MailConnectionSettings>();

            // сортируем полученные серверы по типам
            foreach (var serverType in this.serverTypesToDiscover)
            {
                // Servers keep the source's order within each server type.
                var serverConfigs = executionResult.ServerConfigurations.Where(x => x.ServerType == serverType);

                foreach (var serverConfig in serverConfigs)
                {
                    if (serverType == ServerType.IMAP)
                    {
                        var incomingServerSettings = new MailServerSettings(serverConfig.ServerType, serverConfig.Host,
                            serverConfig.Port, serverConfig.SocketType.GetMailSecureSocketOptions(),
                            this.incomingServerRequiresDomain);
                        incomingImapSettings.Add(new MailConnectionSettings(incomingServerSettings, this.saveSent,
                            this.supportsOAuth, this.excludeFolders));
                    }
                    else if (serverType == ServerType.Pop3)
                    {
                        var incomingServerSettings = new MailServerSettings(serverConfig.ServerType, serverConfig.Host,
                            serverConfig.Port, serverConfig.SocketType.GetMailSecureSocketOptions(),
                            this.incomingServerRequiresDomain);
                        incomingPop3Settings.Add(new MailConnectionSettings(incomingServerSettings, this.saveSent,
                            this.supportsOAuth, this.excludeFolders));
                    }
                    else if (serverType == ServerType.Smtp)
                    {
                        var outgoingServerSettings = new MailServerSettings(serverConfig.ServerType, serverConfig.Host,
                            serverConfig.Port, serverConfig.SocketType.GetMailSecureSocketOptions(),
                            this.outgoingServerRequiresDomain);
                        outgoingSettings.Add(new MailConnectionSettings(outgoingServerSettings, this.saveSent,
                            this.supportsOAuth, this.excludeFolders));
                    }
                }
            }

            // Replaces the previous batch. A server type with no servers gives an empty list.
            this.Current = new CurrentIteratorSettings(incomingImapSettings, incomingPop3Settings, outgoingSettings);
        }

        private void SetCurrentFromDefaultSettings()
        {
            var incomingImapSettings = new List<MailConnectionSettings>();
            var incomingPop3Settings = new List<MailConnectionSettings>();
            var outgoingSettings = new List<MailConnectionSettings>();

            // An incoming default of any other server type ends up in neither incoming list, while
            // the outgoing default is always added.
            if (this.DefaultIncomingSettings.ServerSettings.ServerType == ServerType.IMAP)
                incomingImapSettings.Add(this.DefaultIncomingSettings);
            else if (this.DefaultIncomingSettings.ServerSettings.ServerType == ServerType.Pop3)
                incomingPop3Settings.Add(this.DefaultIncomingSettings);

            outgoingSettings.Add(this.DefaultOutgoingSettings);

            this.Current = new CurrentIteratorSettings(incomingImapSettings, incomingPop3Settings, outgoingSettings);
        }

        public CurrentIteratorSettings Current { get; private set; }

        public MailConnectionSettings DefaultIncomingSettings { get; }

        public MailConnectionSettings DefaultOutgoingSettings { get; }

        /// <summary>
        /// Both halves must be present; one without the other does not count as default settings.
        /// </summary>
        private bool HasDefaultSettings => this.DefaultIncomingSettings != null && this.DefaultOutgoingSettings != null;
    }
}

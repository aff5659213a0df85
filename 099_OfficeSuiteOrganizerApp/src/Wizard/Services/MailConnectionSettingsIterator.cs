/*
 * Discovers mail server settings for an email address by asking a list of auto-configuration
 * sources one at a time, with caller-supplied default settings tried last. Each call to
 * TryGetNextConnectionSettingsAsync runs the executor on the source at currentSourceIndex. A
 * successful result is turned into a CurrentIteratorSettings grouped by protocol and published as
 * Current. Flags copied from the defaults in the constructor (domain requirement, save-sent,
 * OAuth, excluded folders) are stamped onto discovered IMAP, POP3 and SMTP entries.
 * CurrentIteratorSettings is the five-list container the iterator publishes, and its Union merges
 * two such containers protocol by protocol.
 */
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace OfficeSuite.Organizer.App.Wizard.Services;

public class MailConnectionSettingsIterator : IMailConnectionSettingsIterator
{
    private readonly IAutoConfigurationSourceExecutor autoConfigurationSourceExecutor;
    private readonly EmailAddress emailAddress;
    private readonly IReadOnlyList<IAutoConfigurationSource> autoConfigurationSources;
    private readonly IAccountWizardConnectionTester accountWizardConnectionTester;

    /// <summary>
    /// Sent to every source as the types to discover. It also fixes the order in which
    /// SetCurrentFromExecutionResult groups configurations, and any configuration whose type is not
    /// listed here is ignored.
    /// </summary>
    private readonly ServerType[] serverTypesToDiscover = new[]
    {
        ServerType.Graph,
        ServerType.Exchange,
        ServerType.Imap,
        ServerType.Pop3,
        ServerType.Smtp
    };

    /// <summary>
    /// Fallback values for discovered entries when no defaults are passed; the constructor
    /// overwrites them when defaultSettings is not null.
    /// </summary>
    private bool incomingServerRequiresDomain = true;
    private bool outgoingServerRequiresDomain = true;
    private bool saveSent = true;
    private bool supportsOAuth = false;
    private IEnumerable<string> excludeFolders = Enumerable.Empty<string>();

    /// <summary>
    /// Index of the next source to ask. It only grows, and a value equal to the source count means
    /// every source has been used.
    /// </summary>
    private int currentSourceIndex;
    /// <summary>
    /// Set once the default step has run, whether defaults existed or their test passed, so the
    /// default step runs at most once.
    /// </summary>
    private bool defaultSettingsIterated;

    public MailConnectionSettingsIterator(
        IAutoConfigurationSourceExecutor autoConfigurationSourceExecutor,
        EmailAddress emailAddress,
        MailConnectionSettingsPair defaultSettings,
        IReadOnlyList<IAutoConfigurationSource> autoConfigurationSources,
        IAccountWizardConnectionTester accountWizardConnectionTester)
    {
        this.autoConfigurationSourceExecutor = autoConfigurationSourceExecutor;
        this.emailAddress = emailAddress;
        this.autoConfigurationSources = autoConfigurationSources;
        this.accountWizardConnectionTester = accountWizardConnectionTester;

        // A null pair leaves the field fallbacks in place and both Default properties null, so
        // HasDefaultSettings is false. A non-null pair must have non-null incoming and outgoing
        // parts, because they are read without checks.
        if (defaultSettings is not null)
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
    /// Returns true only when Current was replaced. A source that fails is passed over for the next
    /// one in the same call. After all sources, the defaults get one tested attempt. After that
    /// every call returns false.
    /// </summary>
    public async Task<bool> TryGetNextConnectionSettingsAsync(CancellationToken cancellationToken)
    {
        var result = false;

        // An already-cancelled token returns false without touching the index or the flag, so a
        // later call resumes at the same place.
        if (!cancellationToken.IsCancellationRequested)
        {
            if (this.currentSourceIndex < this.autoConfigurationSources.Count)
            {
                var autoconfigurationResult = await this.autoConfigurationSourceExecutor.ExecuteAsync(
                    this.autoConfigurationSources[this.currentSourceIndex],
                    this.emailAddress,
                    this.serverTypesToDiscover,
                    cancellationToken);

                // Moving past the source after publishing means the next call asks the following
                // source rather than repeating this one.
                if (autoconfigurationResult.IsSuccessful)
                {
                    this.SetCurrentFromExecutionResult(autoconfigurationResult);

                    this.currentSourceIndex++;

                    result = true;
                }
                else if (!autoconfigurationResult.IsCancelled)
                {
                    // A failed, non-cancelled source is skipped and the next one is tried in the
                    // same call. A cancelled result matches neither branch, so the index stays put
                    // and false is returned, letting a retry ask that source again. Example: with
                    // three sources where the first fails and the second succeeds, one call runs
                    // two sources, leaves the index at 2 and returns true.
                    this.currentSourceIndex++;

                    // Recursion depth is bounded by the source count. If every remaining source
                    // fails, the recursion reaches the default step within this same call.
                    result = await this.TryGetNextConnectionSettingsAsync(cancellationToken);
                }
            }
            else if (!this.defaultSettingsIterated)
            {
                // Defaults are offered only after they pass the connection tester, which is given
                // an empty exclusion list here.
                if (this.HasDefaultSettings)
                {
                    var defaultConnectionResult = await this.accountWizardConnectionTester.TestMailConnection(
                        new MailConnectionSettingsPair(this.DefaultIncomingSettings, this.DefaultOutgoingSettings),
                        Enumerable.Empty<string>(),
                        cancellationToken);

                    // A failed test leaves Current unchanged and the call returns false.
                    if (defaultConnectionResult.IsSuccessful)
                    {
                        this.SetCurrentFromDefaultSettings();

                        result = true;
                    }
                }

                // Set outside the HasDefaultSettings check so missing or failing defaults are not
                // tried again.
                this.defaultSettingsIterated = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Replaces any earlier Current with the content of this one result; nothing from previous
    /// sources is carried over.
    /// </summary>
    private void SetCurrentFromExecutionResult(AutoConfigurationExecutionResult executionResult)
    {
        var imapSettings = new List<MailConnectionSettings>();
        var pop3Settings = new List<MailConnectionSettings>();
        var smtpSettings = new List<MailConnectionSettings>();
        var exchangeSettings = new List<MailConnectionSettings>();
        var graphSettings = new List<MailConnectionSettings>();

        foreach (var serverType in this.serverTypesToDiscover)
        {
            // Where keeps the result's order, so entries of one type stay in the order the source
            // listed them.
            var serverConfigurations = executionResult.ServerConfigurations.Where(x => x.ServerType == serverType);

            foreach (var serverConfiguration in serverConfigurations)
            {
                if (serverType == ServerType.Imap)
                {
                    // IMAP and POP3 entries take the incoming domain flag. Every non-Exchange,
                    // non-Graph entry passes the incoming defaults' save-sent, OAuth and
                    // excluded-folder values.
                    var imapServerSettings = new MailServerSettings(
                        serverConfiguration.ServerType,
                        serverConfiguration.Host,
                        serverConfiguration.Port,
                        serverConfiguration.SocketType.GetMailSecureSocketOptions(),
                        this.incomingServerRequiresDomain);

                    imapSettings.Add(new MailConnectionSettings(imapServerSettings, this.saveSent, this.supportsOAuth, this.excludeFolders, true));
                }
                else if (serverType == ServerType.Pop3)
                {
                    var pop3Settings2 = new MailServerSettings(
                        serverConfiguration.ServerType,
                        serverConfiguration.Host,
                        serverConfiguration.Port,
                        serverConfiguration.SocketType.GetMailSecureSocketOptions(),
                        this.incomingServerRequiresDomain);

                    pop3Settings.Add(new MailConnectionSettings(pop3Settings2, this.saveSent, this.supportsOAuth, this.excludeFolders, true));
                }
                else if (serverType == ServerType.Smtp)
                {
                    // SMTP is the only type given the outgoing domain flag.
                    var smtpServerSettings = new MailServerSettings(
                        serverConfiguration.ServerType,
                        serverConfiguration.Host,
                        serverConfiguration.Port,
                        serverConfiguration.SocketType.GetMailSecureSocketOptions(),
                        this.outgoingServerRequiresDomain);

                    smtpSettings.Add(new MailConnectionSettings(smtpServerSettings, this.saveSent, this.supportsOAuth, this.excludeFolders, true));
                }
                else if (serverType == ServerType.Exchange)
                {
                    // This relies on every Exchange-typed configuration being an
                    // ExchangeServerConfiguration. The entry carries the autodiscover URL and the
                    // configuration's own OAuth flag, and save-sent is fixed to true instead of
                    // the default.
                    var exchangeServerConfig = serverConfiguration as ExchangeServerConfiguration;

                    var exchangeServerSettings = new ExchangeServerSettings(
                        exchangeServerConfig.Host,
                        exchangeServerConfig.AutoDiscoverUrl);

                    exchangeSettings.Add(new MailConnectionSettings(exchangeServerSettings, true, exchangeServerConfig.SupportsOAuth, this.excludeFolders, true));
                }
                else if (serverType == ServerType.Graph)
                {
                    // Same pattern as Exchange: relies on a GraphServerConfiguration, and uses its
                    // own OAuth flag with save-sent fixed to true.
                    var graphServerConfig = serverConfiguration as GraphServerConfiguration;

                    var graphServerSettings = new GraphServerSettings(
                        graphServerConfig.Host,
                        graphServerConfig.AutoDiscoverUrl);

                    graphSettings.Add(new MailConnectionSettings(graphServerSettings, true, graphServerConfig.SupportsOAuth, this.excludeFolders, true));
                }
            }
        }

        // Lists for types the source did not return stay empty rather than null.
        this.Current = new CurrentIteratorSettings(imapSettings, pop3Settings, smtpSettings, exchangeSettings, graphSettings);
    }

    /// <summary>
    /// Only the incoming type chooses a list: an IMAP default goes to ImapSettings and a POP3
    /// default to Pop3Settings. Any other incoming type is left out, while the outgoing default
    /// always lands in SmtpSettings. The default objects themselves are placed in the lists, not
    /// rebuilt.
    /// </summary>
    private void SetCurrentFromDefaultSettings()
    {
        var imapSettings = new List<MailConnectionSettings>();
        var pop3Settings = new List<MailConnectionSettings>();
        var smtpSettings = new List<MailConnectionSettings>();
        var exchangeSettings = new List<MailConnectionSettings>();
        var graphSettings = new List<MailConnectionSettings>();

        if (this.DefaultIncomingSettings.ServerSettings.ServerType == ServerType.Imap)
        {
            imapSettings.Add(this.DefaultIncomingSettings);
        }
        else if (this.DefaultIncomingSettings.ServerSettings.ServerType == ServerType.Pop3)
        {
            pop3Settings.Add(this.DefaultIncomingSettings);
        }

        smtpSettings.Add(this.DefaultOutgoingSettings);

        this.Current = new CurrentIteratorSettings(imapSettings, pop3Settings, smtpSettings, exchangeSettings, graphSettings);
    }

    /// <summary>
    /// Null until the first successful call, then replaced on each later success.
    /// </summary>
    public CurrentIteratorSettings Current { get; private set; }
    public MailConnectionSettings DefaultIncomingSettings { get; }
    public MailConnectionSettings DefaultOutgoingSettings { get; }

    /// <summary>
    /// Both halves are required. Only the constructor sets them, and only when defaultSettings is
    /// not null.
    /// </summary>
    private bool HasDefaultSettings => this.DefaultIncomingSettings is not null && this.DefaultOutgoingSettings is not null;
}

/// <summary>
/// Holds candidate settings split by protocol. The constructor stores the given lists as they are,
/// without checking their entries' server types.
/// </summary>
public class CurrentIteratorSettings
{
    public CurrentIteratorSettings(
        IReadOnlyList<MailConnectionSettings> imapSettings,
        IReadOnlyList<MailConnectionSettings> popSettings,
        IReadOnlyList<MailConnectionSettings> smtpSettings,
        IReadOnlyList<MailConnectionSettings> exchangeSettings,
        IReadOnlyList<MailConnectionSettings> graphSettings)
    {
        this.ImapSettings = imapSettings;
        this.Pop3Settings = popSettings;
        this.SmtpSettings = smtpSettings;
        this.ExchangeSettings = exchangeSettings;
        this.GraphSettings = graphSettings;
    }

    /// <summary>
    /// Starts with five empty lists. Union of this with another container returns that container's
    /// correctly typed entries.
    /// </summary>
    public CurrentIteratorSettings() : this(
        new List<MailConnectionSettings>(),
        new List<MailConnectionSettings>(),
        new List<MailConnectionSettings>(),
        new List<MailConnectionSettings>(),
        new List<MailConnectionSettings>())
    {
    }

    /// <summary>
    /// For each protocol, this keeps left's entries first, then appends right's entries whose
    /// server type matches that list. Enumerable.Union drops duplicates by MailConnectionSettings
    /// equality, including repeats within left. Only the right side is filtered by type. Example:
    /// left IMAP [A], right IMAP [A, B, S] where S is SMTP-typed, gives [A, B].
    /// </summary>
    public static CurrentIteratorSettings Union(
        CurrentIteratorSettings left,
        CurrentIteratorSettings right)
    {
        return new CurrentIteratorSettings(
            left.ImapSettings.Union(right.ImapSettings.Where(x => x.ServerSettings.ServerType == ServerType.Imap)).ToList(),
            left.Pop3Settings.Union(right.Pop3Settings.Where(x => x.ServerSettings.ServerType == ServerType.Pop3)).ToList(),
            left.SmtpSettings.Union(right.SmtpSettings.Where(x => x.ServerSettings.ServerType == ServerType.Smtp)).ToList(),
            left.ExchangeSettings.Union(right.ExchangeSettings.Where(x => x.ServerSettings.ServerType == ServerType.Exchange)).ToList(),
            left.GraphSettings.Union(right.GraphSettings.Where(x => x.ServerSettings.ServerType == ServerType.Graph)).ToList());
    }

    /// <summary>
    /// Union builds new lists instead of changing these, so a container is not altered after
    /// construction through this type.
    /// </summary>
    public IReadOnlyList<MailConnectionSettings> ImapSettings { get; }

    public IReadOnlyList<MailConnectionSettings> Pop3Settings { get; }

    public IReadOnlyList<MailConnectionSettings> SmtpSettings { get; }

    public IReadOnlyList<MailConnectionSettings> ExchangeSettings { get; }

    public IReadOnlyList<MailConnectionSettings> GraphSettings { get; }
}

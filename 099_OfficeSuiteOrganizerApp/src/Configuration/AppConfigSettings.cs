/*
 * Maps configuration keys onto typed properties for every settings interface this class
 * implements, so one instance can be handed to consumers of any of them. Each property is computed
 * on access by calling IAppConfig with its key from AppConfigKeyDefinitions. Nothing is cached
 * here, so every read goes through IAppConfig again. A setting that is missing or fails to parse
 * yields the key's default.
 */
using OfficeSuite.Cef;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Organizer.App.Configuration;

/// <summary>
/// Settings that are read from AppConfig.config.
/// </summary>
/// <remarks>
/// Currently, the AppConfig config file is shared with other Organizer services and libraries. For this reason,
/// all settings from the file will be included here even if they are not used by the Organizer.App.
/// </remarks>
internal class AppConfigSettings : IAppConfigSettings, IImapSettings, IExchangeSettings, IGraphSettings,
    IPop3Settings, ISmtpSettings, IAutoConfigurationSettings, OfficeSuite.Calendar.Core.Configuration.ICalendarSettings
{
    /// <summary>
    /// The only source of values. What a property returns, including its parsing and fallback,
    /// depends on the IAppConfig implementation that is injected.
    /// </summary>
    private readonly IAppConfig appConfig;

    public AppConfigSettings(IAppConfig appConfig)
    {
        this.appConfig = appConfig;
    }

    public int CefRemoteDebuggingPort => appConfig.Get(AppConfigKeyDefinitions.CefRemoteDebuggingPort);

    /// <summary>
    /// Uses GetEnum because AppConfig has no deserializer registered for enum types.
    /// </summary>
    public LogSeverity CefLogSeverity => appConfig.GetEnum(AppConfigKeyDefinitions.CefLogSeverity);

    public bool EnableImapProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnableImapProtocolLog);

    public bool EnablePop3ProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnablePop3ProtocolLog);

    public bool EnableSmtpProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnableSmtpProtocolLog);

    public bool UseLegacyImapSpooler => appConfig.Get(AppConfigKeyDefinitions.UseLegacyImapSpooler);
    
    public int NumberOfImapWorkers => appConfig.Get(AppConfigKeyDefinitions.NumberOfImapWorkers);

    public bool EnableAutoConfigurationProtocolLog =>
        appConfig.Get(AppConfigKeyDefinitions.EnableAutoConfigurationProtocolLog);

    public bool LogAutoConfigurationExceptions =>
        appConfig.Get(AppConfigKeyDefinitions.LogAutoConfigurationExceptions);

    public bool AutoRespondToInvitations => appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitations);

    public string AutoRespondToInvitationsDeclineComment =>
        appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsDeclineComment);

    public string AutoRespondToInvitationsAcceptComment =>
        appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsAcceptComment);

    public int AutoRespondToInvitationsAcceptMaxConflicts =>
        appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsAcceptMaxConflicts);

    /// <summary>
    /// Negates the stored SkipSharedCalendarsSync flag, so when the setting is absent (default
    /// false) this property returns true.
    /// </summary>
    public bool SyncSharedCalendars => !appConfig.Get(AppConfigKeyDefinitions.SkipSharedCalendarsSync);

    /// <summary>
    /// The Exchange and Graph limits come straight from their keys with no validation here, so a
    /// zero or negative configured value is passed on unchanged.
    /// </summary>
    public int MaxNumberOfExchangeWorkers => appConfig.Get(AppConfigKeyDefinitions.MaxNumberOfExchangeWorkers);

    public int MaxNumberOfParallelExchangeConnections =>
        appConfig.Get(AppConfigKeyDefinitions.MaxNumberOfParallelExchangeConnections);
    
    public int MaxNumberOfGraphWorkers => appConfig.Get(AppConfigKeyDefinitions.MaxNumberOfGraphWorkers);

    public int MaxNumberOfParallelGraphConnections =>
        appConfig.Get(AppConfigKeyDefinitions.MaxNumberOfParallelGraphConnections);
}

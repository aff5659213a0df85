/*
 * Declares the typed keys the app reads from appSettings. Each key pairs a setting name with the
 * value returned when that setting is absent or fails to parse. AppConfigSettings reads them
 * through IAppConfig, and each key's generic type decides how it is parsed. The int, bool and
 * string keys go through Get and its registered deserializers. The enum key goes through GetEnum.
 */
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Organizer.App.Configuration;

internal static class AppConfigKeyDefinitions
{
    /// <summary>
    /// An int key, so a value that IntValueDeserializer rejects falls back to 20480.
    /// </summary>
    public static AppConfigKey<int> CefRemoteDebuggingPort = new()
    {
        Key = "CefRemoteDebuggingPort",
        DefaultValue = 20480,
    };

    /// <summary>
    /// Must be read with GetEnum, because AppConfig registers no deserializer for enum types and
    /// Get would throw for this key.
    /// </summary>
    public static AppConfigKey<OfficeSuite.Cef.LogSeverity> CefLogSeverity = new()
    {
        Key = "CefLogSeverity",
        DefaultValue = OfficeSuite.Cef.LogSeverity.Disable,
    };

    public static AppConfigKey<bool> EnableImapProtocolLog = new()
    {
        Key = "EnableImapProtocolLog",
        DefaultValue = false
    };

    public static AppConfigKey<bool> AutoRespondToInvitations = new()
    {
        Key = "AutoRespondToInvitations",
        DefaultValue = false
    };

    /// <summary>
    /// Unlike the accept comment below, this one defaults to a non-empty sentence.
    /// </summary>
    public static AppConfigKey<string> AutoRespondToInvitationsDeclineComment = new()
    {
        Key = "AutoRespondToInvitationsDeclineComment",
        DefaultValue = "I'm busy at this time."
    };

    public static AppConfigKey<string> AutoRespondToInvitationsAcceptComment = new()
    {
        Key = "AutoRespondToInvitationsAcceptComment",
        DefaultValue = ""
    };

    public static AppConfigKey<int> AutoRespondToInvitationsAcceptMaxConflicts = new()
    {
        Key = "AutoRespondToInvitationsAcceptMaxConflicts",
        DefaultValue = 5
    };

    /// <summary>
    /// Stored as a skip flag, while AppConfigSettings exposes it negated as SyncSharedCalendars, so
    /// the default false means shared calendars are synced.
    /// </summary>
    public static AppConfigKey<bool> SkipSharedCalendarsSync = new()
    {
        Key = "SkipSharedCalendarsSync",
        DefaultValue = false
    };

    public static AppConfigKey<bool> EnablePop3ProtocolLog = new()
    {
        Key = "EnablePop3ProtocolLog",
        DefaultValue = false
    };

    public static AppConfigKey<bool> EnableSmtpProtocolLog = new()
    {
        Key = "EnableSmtpProtocolLog",
        DefaultValue = false
    };
    
    public static AppConfigKey<bool> UseLegacyImapSpooler = new()
    {
        Key = "UseLegacyImapSpooler",
        DefaultValue = false
    };

    public static AppConfigKey<int> NumberOfImapWorkers = new()
    {
        Key = "NumberOfImapWorkers",
        DefaultValue = 4
    };
    
    public static AppConfigKey<bool> EnableAutoConfigurationProtocolLog = new()
    {
        Key = "EnableAutoConfigurationProtocolLog",
        DefaultValue = false
    };

    public static AppConfigKey<bool> LogAutoConfigurationExceptions = new()
    {
        Key = "LogAutoConfigurationExceptions",
        DefaultValue = false
    };

    /// <summary>
    /// The worker and connection limits below are separate int keys, each with its own default, so
    /// any one of them can be overridden in the config file without touching the others.
    /// </summary>
    public static AppConfigKey<int> MaxNumberOfExchangeWorkers = new()
    {
        Key = "MaxNumberOfExchangeWorkers",
        DefaultValue = 3
    };

    public static AppConfigKey<int>  MaxNumberOfParallelExchangeConnections = new()
    {
        Key = "MaxNumberOfParallelExchangeConnections",
        DefaultValue = 27
    };
    
    public static AppConfigKey<int>  MaxNumberOfGraphWorkers = new()
    {
        Key = "MaxNumberOfGraphWorkers",
        DefaultValue = 3
    };

    public static AppConfigKey<int>  MaxNumberOfParallelGraphConnections = new()
    {
        Key = "MaxNumberOfParallelGraphConnections",
        DefaultValue = 4
    };
}

/*
 * Declares every application setting as a static AppConfigKey that pairs an appSettings key name
 * with the default used when the entry is missing or unparsable. AppConfigSettings passes these
 * fields to IAppConfig.Get or GetEnum. A key whose value type is int, string or bool must go
 * through Get, while an enum key must go through GetEnum.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Organizer.App.Configuration
{
    static class AppConfigKeyDefinitions
    {
        /// <summary>
        /// Port for the embedded browser's remote debugging, 20480 unless configured.
        /// </summary>
        public static AppConfigKey<int> CefRemoteDebuggingPort = new()
        {
            Key = "CefRemoteDebuggingPort",
            DefaultValue = 20480,
        };

        /// <summary>
        /// An enum value, so it is read through GetEnum. The default Disable turns browser logging
        /// off.
        /// </summary>
        public static AppConfigKey<CefSharp.LogSeverity> CefLogSeverity = new()
        {
            Key = "CefLogSeverity",
            DefaultValue = CefSharp.LogSeverity.Disable,
        };

        /// <summary>
        /// Protocol-log switches like this one default to false, so logging stays off unless the
        /// config sets "true".
        /// </summary>
        public static AppConfigKey<bool> EnableImapProtocolLog = new() 
        { 
            Key = "EnableImapProtocolLog",
            DefaultValue = false,
        };
        /// <summary>
        /// When true, calendar invitations are answered without user action, using the two comment
        /// keys below and the conflict limit.
        /// </summary>
        public static AppConfigKey<bool> AutoRespondToInvitations = new() 
        { 
            Key = "AutoRespondToInvitations",
            DefaultValue = false,
        };
        /// <summary>
        /// Decline comment to be used when responding to invitations automatically.
        /// </summary>
        public static AppConfigKey<string> AutoRespondToInvitationsDeclineComment = new()
        {
            Key = "AutoRespondToInvitationsDeclineComment",
            DefaultValue = "I'm busy at this time.",
        };
        /// <summary>
        /// Accept comment to be used when responding to invitations automatically.
        /// </summary>
        public static AppConfigKey<string> AutoRespondToInvitationsAcceptComment = new()
        {
            Key = "AutoRespondToInvitationsAcceptComment",
            DefaultValue = "",
        };

        /// <summary>
        /// Limit on conflicts for automatic acceptance, 5 by default.
        /// </summary>
        public static AppConfigKey<int> AutoRespondToInvitationsAcceptMaxConflicts = new()
        {
            Key = "AutoRespondToInvitationsAcceptMaxConflicts",
            DefaultValue = 5,
        };

        /// <summary>
        /// Stored as a skip flag. AppConfigSettings negates it into SyncSharedCalendars, so the
        /// default false means shared calendars are synced.
        /// </summary>
        public static AppConfigKey<bool> SkipSharedCalendarsSync = new()
        {
            Key = "SkipSharedCalendarsSync",
            DefaultValue = false,
        };

        public static AppConfigKey<bool> EnablePop3ProtocolLog = new()
        {
            Key = "EnablePop3ProtocolLog",
            DefaultValue = false,
        };

        public static AppConfigKey<bool> EnableSmtpProtocolLog = new()
        {
            Key = "EnableSmtpProtocolLog",
            DefaultValue = false,
        };

        public static AppConfigKey<bool> UseLegacyImapSpooler = new()
        {
            Key = "UseLegacyImapSpooler",
            DefaultValue = false,
        };

        /// <summary>
        /// The default combines five LogType members with bitwise OR, so the setting holds a set of
        /// types. In config it can be written as comma-separated names, which GetEnum combines.
        /// </summary>
        public static AppConfigKey<LogType> ShowLogTypes = new()
        {
            Key = "ShowLogTypes",
            DefaultValue = LogType.Debug | LogType.Info | LogType.Warn | LogType.Error | LogType.Fatal
        };

        /// <summary>
        /// Worker count for IMAP, 4 by default. It is read as an int, so a non-numeric entry falls
        /// back to 4.
        /// </summary>
        public static AppConfigKey<int> NumberOfImapWorkers = new()
        {
            Key = "NumberOfImapWorkers",
            DefaultValue = 4,
        };

        /// <summary>
        /// The two auto-configuration logging switches are independent booleans, both off by
        /// default.
        /// </summary>
        public static AppConfigKey<bool> EnableAutoConfigurationProtocolLog = new()
        {
            Key = "EnableAutoConfigurationProtocolLog",
            DefaultValue = false
        };

        public static AppConfigKey<bool> LogAutoConfigurationExceptions = new()
        {
            Key = "LogAutoConfigurationExceptions",
            DefaultValue = false,
        };
    }
}

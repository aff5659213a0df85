/*
 * Exposes the configuration keys as typed properties behind several settings interfaces, so each
 * subsystem depends only on its own interface while one object serves them all. Every property
 * reads through the injected IAppConfig on each access, with no caching. A change to appSettings
 * that ConfigurationManager reflects is therefore seen on the next read.
 */
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Shell.Configuration;

namespace OfficeSuite.Organizer.App.Configuration
{
    internal class AppConfigSettings : IAppConfigSettings, IImapSettings, IPop3Settings, ISmtpSettings, ILoggerConfigSettings, IAutoConfigurationSettings, ICalendarSettings
    {
        /// <summary>
        /// The only state. Every property goes through it, so this object holds no values of its
        /// own.
        /// </summary>
        private readonly IAppConfig appConfig;

        public AppConfigSettings(IAppConfig appConfig)
        {
            this.appConfig = appConfig;
        }

        /// <summary>
        /// Each expression-bodied property calls appConfig again on every read and parses the raw
        /// string again.
        /// </summary>
        public int CefRemoteDebuggingPort => appConfig.Get(AppConfigKeyDefinitions.CefRemoteDebuggingPort);
        /// <summary>
        /// Enum-typed keys use GetEnum because Get only has deserializers for int, string and bool
        /// and would throw for an enum.
        /// </summary>
        public CefSharp.LogSeverity CefLogSeverity => appConfig.GetEnum(AppConfigKeyDefinitions.CefLogSeverity);
        public bool EnableImapProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnableImapProtocolLog);
        public bool EnablePop3ProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnablePop3ProtocolLog);
        public bool EnableSmtpProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnableSmtpProtocolLog);
        /// <summary>
        /// The LogType value may combine several flags parsed from a comma-separated config entry.
        /// </summary>
        public LogType ShowLogTypes => appConfig.GetEnum(AppConfigKeyDefinitions.ShowLogTypes);
        public bool UseLegacyImapSpooler => appConfig.Get(AppConfigKeyDefinitions.UseLegacyImapSpooler);
        public int NumberOfImapWorkers => appConfig.Get(AppConfigKeyDefinitions.NumberOfImapWorkers);
        public bool EnableAutoConfigurationProtocolLog => appConfig.Get(AppConfigKeyDefinitions.EnableAutoConfigurationProtocolLog);
        public bool LogAutoConfigurationExceptions => appConfig.Get(AppConfigKeyDefinitions.LogAutoConfigurationExceptions);
        public bool AutoRespondToInvitations => appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitations);
        public string AutoRespondToInvitationsDeclineComment => appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsDeclineComment);
        public string AutoRespondToInvitationsAcceptComment => appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsAcceptComment);
        public int AutoRespondToInvitationsAcceptMaxConflicts => appConfig.Get(AppConfigKeyDefinitions.AutoRespondToInvitationsAcceptMaxConflicts);
        /// <summary>
        /// Inverted from SkipSharedCalendarsSync: a config value of "true" makes this false, and a
        /// missing or invalid entry makes it true.
        /// </summary>
        public bool SyncSharedCalendars => !appConfig.Get(AppConfigKeyDefinitions.SkipSharedCalendarsSync);
    }
}

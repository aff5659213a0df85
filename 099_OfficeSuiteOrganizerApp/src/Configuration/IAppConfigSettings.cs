/*
 * Gathers the IMAP, Exchange, POP3, SMTP, auto-configuration, calendar and Graph settings
 * contracts into one app-wide interface, and adds a Cef remote debugging port and a log severity.
 */
using OfficeSuite.Cef;
using OfficeSuite.Calendar.Core.Configuration;
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core.Configuration;
using System.Net.Mail;

namespace OfficeSuite.Organizer.App.Configuration
{
    public interface IAppConfigSettings : IImapSettings, IExchangeSettings, IPop3Settings, ISmtpSettings, IAutoConfigurationSettings, ICalendarSettings, IGraphSettings
    {
        int CefRemoteDebuggingPort { get; }
        LogSeverity CefLogSeverity { get; }
    }
}

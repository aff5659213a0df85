/*
 * Joins the mail protocol, logger, auto-configuration and calendar settings into one contract, and
 * adds the CefSharp remote debugging port and log severity.
 */
using OfficeSuite.Mail.AutoConfiguration;
using OfficeSuite.Mail.Core.Configuration;
using OfficeSuite.Organizer.Shell.Configuration;
using OfficeSuite.Calendar.Core.Configuration;
using CefSharp;

namespace OfficeSuite.Organizer.App.Configuration;

public interface IAppConfigSettings
	: IImapSettings, IPop3Settings, ISmtpSettings, ILoggerConfigSettings, IAutoConfigurationSettings, ICalendarSettings
{
	int CefRemoteDebuggingPort { get; }

	LogSeverity CefLogSeverity { get; }
}

/*
 * Creates a MailKit protocol logger for an auto-configuration attempt. When the setting is on, it
 * makes a file logger in the account-setup log directory; otherwise it makes a logger that
 * discards output. The directory is created before each file logger, and a failure there is logged
 * rather than thrown.
 */
using System;
using System.IO;
using MailKit;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.AutoConfiguration;

internal class ProtocolLoggerFactory : IProtocolLoggerFactory
{
    private readonly ILogger logger;
    private readonly IGlobalSettings globalSettings;
    private readonly IAutoConfigurationSettings autoConfigurationSettings;

    public ProtocolLoggerFactory(ILogger logger, IGlobalSettings globalSettings, IAutoConfigurationSettings autoConfigurationSettings)
    {
        this.logger = logger;
        this.globalSettings = globalSettings;
        this.autoConfigurationSettings = autoConfigurationSettings;
    }

    public IProtocolLogger Create(string name, string emailAddress)
    {
        IProtocolLogger result = null;

        if (autoConfigurationSettings.EnableAutoConfigurationProtocolLog)
        {
            EnsureLogDirectory();
            result = new ProtocolLogger(GetLogFileName(name, emailAddress), true);
        }
        else
        {
            result = new NullProtocolLogger();
        }

        return result;
    }

    private void EnsureLogDirectory()
    {
        try
        {
            Directory.CreateDirectory(globalSettings.AccountSetupLogsDirectory);
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    private string GetLogFileName(string name, string emailAddress)
    {
        var directory = globalSettings.AccountSetupLogsDirectory;
        var finalName = $"{name}-{emailAddress}-{DateTime.Now.Ticks}.log";

        return $"{directory}/{finalName}";
    }
}

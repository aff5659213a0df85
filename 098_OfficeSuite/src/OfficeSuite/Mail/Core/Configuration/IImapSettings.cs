/*
 * Read-only IMAP settings with two switches and a worker count, and no setters.
 */
namespace OfficeSuite.Mail.Core.Configuration;

public interface IImapSettings
{
    bool EnableImapProtocolLog { get; }
    bool UseLegacyImapSpooler { get; }
    int NumberOfImapWorkers { get; }
}

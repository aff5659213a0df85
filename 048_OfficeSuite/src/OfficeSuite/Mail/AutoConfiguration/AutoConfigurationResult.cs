/*
 * Splits a flat list of server configurations into IMAP, POP3 and SMTP lists, keeping the input
 * order within each list. Configurations of any other ServerType are dropped. The lists are built
 * once in the constructor, and a null input throws there.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration;

public class AutoConfigurationResult
{
    public AutoConfigurationResult(IReadOnlyList<ServerConfiguration> serverConfigurations)
    {
        ImapConfigurations = serverConfigurations.Where(x => x.ServerType == ServerType.Imap).ToList();
        Pop3Configurations = serverConfigurations.Where(x => x.ServerType == ServerType.Pop3).ToList();
        SmtpConfigurations = serverConfigurations.Where(x => x.ServerType == ServerType.Smtp).ToList();
    }

    public IReadOnlyList<ServerConfiguration> ImapConfigurations { get; }

    public IReadOnlyList<ServerConfiguration> SmtpConfigurations { get; }

    public IReadOnlyList<ServerConfiguration> Pop3Configurations { get; }
}

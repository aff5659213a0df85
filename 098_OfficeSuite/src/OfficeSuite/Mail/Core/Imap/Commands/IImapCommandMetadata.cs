using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap.Commands;

/// <summary>
/// Used to describe the imap command metadata.
/// </summary>
internal interface IImapCommandMetadata
{

    /// <summary>
    /// Checks if the imap command is a mail account command type.
    /// </summary>
    bool IsAccountCommand(ICommand command);

    /// <summary>
    /// Returns the imap command type e.g Main, Download, etc.
    /// </summary>
    ImapCommandTypes GetImapCommandType(ICommand command);
}

using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Imap.Commands;

/// <summary>
/// Sorts the IMAP commands for the spool workers: a command on one folder waits in that folder's queue, any other
/// in the account's queue. A folder tree change or a queued folder operation needs the connection to itself; fetching
/// message bodies and parts is a download, carrying local changes to the server an upload, and taking the server's
/// new messages into the folder's index changes the index.
/// </summary>
internal class ImapCommandMetadata : IImapCommandMetadata
{
    public bool IsAccountCommand(ICommand command) => command is not IFolderCommand;

    public ImapCommandTypes GetImapCommandType(ICommand command) => command switch
    {
        SyncFolderTreeCommand or ExecuteDependentQueueCommand => ImapCommandTypes.Exclusive,
        DownloadMessageCommand or DownloadMessagePartContentCommand => ImapCommandTypes.Download,
        SyncFolderClientToServerCommand => ImapCommandTypes.Upload,
        SyncFolderServerToClientCommand => ImapCommandTypes.ModifyIndex,
        _ => ImapCommandTypes.Main,
    };
}

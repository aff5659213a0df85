using OfficeSuite.Mail.Core.Commands;

namespace OfficeSuite.Mail.Core.Imap.Commands
{
    /// <summary>
    /// Keeps a folder open in IDLE so that the server reports its changes as they happen.
    /// </summary>
    public class IdleCommand : FolderCommand
    {
        public IdleCommand(int folderId)
            : base(folderId)
        {
        }
    }
}

using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// A command that works on one folder of the account; the spool workers tell them apart by FolderId.
    /// </summary>
    public abstract class FolderCommand : IFolderCommand
    {
        protected FolderCommand(int folderId)
        {
            FolderId = folderId;
        }

        public int FolderId { get; }

        ulong IFolderCommand.FolderId => (ulong)FolderId;
    }
}

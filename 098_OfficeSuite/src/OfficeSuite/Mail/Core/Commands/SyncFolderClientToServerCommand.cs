namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Carries the flags that were changed locally in one folder to the server.
    /// </summary>
    public class SyncFolderClientToServerCommand : FolderCommand
    {
        public SyncFolderClientToServerCommand(int folderId)
            : base(folderId)
        {
        }
    }
}

namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Opens a folder that the user selects; its local changes are pushed to the server first.
    /// </summary>
    public class OpenFolderCommand : FolderCommand
    {
        public OpenFolderCommand(int folderId)
            : base(folderId)
        {
        }
    }
}

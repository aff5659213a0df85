namespace OfficeSuite.Mail.Core.Commands
{
    /// <summary>
    /// Brings the server's messages and flags of one folder into the account's store.
    /// </summary>
    public class SyncFolderServerToClientCommand : FolderCommand
    {
        public SyncFolderServerToClientCommand(int folderId, bool uiTriggered)
            : base(folderId)
        {
            UiTriggered = uiTriggered;
        }

        public bool UiTriggered { get; }
    }
}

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

        /// <summary>
        /// A sync of the same folder is the same work, however it was asked for (a queue's ReplacePending).
        /// </summary>
        public override bool Equals(object obj) => obj is SyncFolderServerToClientCommand command && command.FolderId == FolderId;

        public override int GetHashCode() => FolderId;
    }
}

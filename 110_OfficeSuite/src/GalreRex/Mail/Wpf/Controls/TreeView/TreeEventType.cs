/*
 * Enumerates tree events such as folder name conflicts, invalid names, the start of a copy, and
 * delete or trash confirmations; Unknown is zero.
 */
namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public enum TreeEventType
    {
        Unknown,
        DuplicateFolderName,
        MoveToFolderWithChildWithSameName,
        CopyOperationStarted,
        InvalidFolderName,
        EmptyTrashFolderConfirmation,
        DeleteMailFolderPermanently,
        DeleteAllMails,
        MoveMailFolderToTrash
    }
}

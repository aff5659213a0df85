/*
 * Lists the kinds of event a tree view can raise, from name conflicts and confirmations before
 * deletes to changes in checked state, color and editing.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public enum TreeEventType
{
    /// <summary>
    /// Unknown is 0, so an unset TreeEventType field reads as Unknown.
    /// </summary>
    Unknown,
    DuplicateFolderName,
    MoveToFolderWithChildWithSameName,
    InvalidFolderName,
    ItemChecked,
    RootNodeRemoved,
    EmptyTrashFolderConfirmation,
    DeleteMailFolderPermanently,
    DeleteAllMails,
    MoveMailFolderToTrash,
    DeleteCalendarPermanently,
    PasteCalendarFolder,
    CopiedCalendarFolderNotFound,
    CalendarFolderDeleted,
    CalendarFolderCheckedUpdated,
    CalendarFolderColorUpdated,
    DeleteContactsFolderPermanently,
    PasteContactsFolder,
    CopiedContactsFolderNotFound,
    ContactsFolderDeleted,
    ContactsFolderCheckedUpdated,
    ContactsFolderColorUpdated,
    FolderCreationUnsupportedByServer,
    EditNode,
    BeginCreateNode,
    EndCreateNode
}

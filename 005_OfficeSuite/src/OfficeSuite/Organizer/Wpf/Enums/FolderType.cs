/*
 * Folder kinds; Inbox is 0, so an unset value reads as Inbox.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum FolderType
{
    Inbox,
    Sent,
    Trash,
    Drafts,
    Junk,
    Archive,
    Normal
}

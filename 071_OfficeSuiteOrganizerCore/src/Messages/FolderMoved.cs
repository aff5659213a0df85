/*
 * Folder id and new parent folder id for a folder move.
 */
namespace OfficeSuite.Organizer.Core.Messages;

public class FolderMoved
{
    public int FolderId { get; set; }
    public int NewParentFolderId { get; set; }
}

/*
 * A node of the PST folder tree that can be marked for import, with its content kinds, hidden
 * state and child folders.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Import.Pst
{
    public interface IPstImportFolder
    {
        string DisplayName { get; }
        bool IsHidden { get; }
        bool Import { get; set; }
        FolderType FolderType { get; }
        IEnumerable<IPstImportFolder> GetSubfolders();
    }
}

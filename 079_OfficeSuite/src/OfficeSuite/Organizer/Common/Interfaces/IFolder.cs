/*
 * A folder contract that combines settable parent id and folder flags with a read-only remote id,
 * plus name, local, check, expansion and hierarchy state. IsChecked is nullable, which allows a
 * third state, and flags are either replaced whole or changed through the set and clear methods.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    using OfficeSuite.Organizer.Common.Enums;

    public interface IFolder : IHasParentFolderId, IHasReadOnlyParentFolderId, IHasFolderFlags,
        IHasReadOnlyFolderFlags, IHasReadOnlyRemoteId
    {
        ulong Id { get; }

        string Name { get; set; }

        bool Local { get; set; }

        bool? IsChecked { get; set; }

        bool IsExpanded { get; set; }

        bool IsRoot { get; }

        bool HasSubfolders { get; }

        void SetFolderFlags(FolderFlags ops);

        void ClearFolderFlags(FolderFlags ops);
    }
}

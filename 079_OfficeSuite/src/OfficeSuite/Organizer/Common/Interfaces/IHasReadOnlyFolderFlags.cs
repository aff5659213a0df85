/*
 * Gives read-only access to a FolderFlags bit set, which IHasFolderFlags extends.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    using OfficeSuite.Organizer.Common.Enums;

    public interface IHasReadOnlyFolderFlags
    {
        FolderFlags FolderFlags { get; }
    }
}

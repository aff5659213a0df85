/*
 * Adds a setter for FolderFlags, and new hides the read-only member of the base interface.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    using OfficeSuite.Organizer.Common.Enums;

    public interface IHasFolderFlags : IHasReadOnlyFolderFlags
    {
        new FolderFlags FolderFlags { get; set; }
    }
}

/*
 * Exposes FolderId as a ulong, the same member shape as IHasFolderId.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasFolderUId
    {
        ulong FolderId { get; }
    }
}

/*
 * Exposes a folder id as an unsigned 64-bit number.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasFolderId
    {
        ulong FolderId { get; }
    }
}

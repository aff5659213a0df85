/*
 * A read-only parent folder id, nullable so that an object can have none.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasReadOnlyParentFolderId
    {
        ulong? ParentFolderId { get; }
    }
}

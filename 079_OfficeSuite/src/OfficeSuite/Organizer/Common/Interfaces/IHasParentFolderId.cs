/*
 * Adds a setter to the nullable parent folder id, hiding the read-only base member.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasParentFolderId : IHasReadOnlyParentFolderId
    {
        new ulong? ParentFolderId { get; set; }
    }
}

/*
 * Makes SubfoldersCount settable, hiding the read-only member it extends.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasSubfoldersCount : IHasReadOnlySubfoldersCount
    {
        new ulong SubfoldersCount { get; set; }
    }
}

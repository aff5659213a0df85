/*
 * A read-only subfolder count as a ulong, which IHasSubfoldersCount extends.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasReadOnlySubfoldersCount
    {
        ulong SubfoldersCount { get; }
    }
}

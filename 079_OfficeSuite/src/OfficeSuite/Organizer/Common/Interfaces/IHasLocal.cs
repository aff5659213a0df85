/*
 * Exposes a read-only Local flag; IFolder declares its own settable Local.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasLocal
    {
        bool Local { get; }
    }
}

/*
 * Exposes whether an object is a root; IFolder declares the same member separately.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IHasIsRoot
    {
        bool IsRoot { get; }
    }
}

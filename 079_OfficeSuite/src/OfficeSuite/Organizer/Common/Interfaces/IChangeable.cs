/*
 * Reports unsaved changes, and ClearHasChanges resets the HasChanges flag.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IChangeable
    {
        bool HasChanges { get; }
        void ClearHasChanges();
    }
}

/*
 * A settable IsSelected flag for objects that can be selected.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}

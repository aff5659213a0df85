/*
 * An object that is switched on and off by paired Activate and Deactivate calls.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IActivatable
    {
        void Activate();
        void Deactivate();
    }
}

/*
 * Contract for objects that can be switched on with Activate and off with Deactivate.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface IActivatable
    {
        void Activate();

        void Deactivate();
    }
}

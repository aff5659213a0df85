/*
 * Receives a Loaded call, a notification with no arguments or result.
 */
namespace OfficeSuite.Mail.Common.Interfaces
{
    public interface ILoadNotificatable
    {
        void Loaded();
    }
}

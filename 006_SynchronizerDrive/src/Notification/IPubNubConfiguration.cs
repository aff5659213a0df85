/*
 * Read-only settings: SubscribeKey, Uuid and a string from GetChanel.
 */
namespace Synchronizer.Drive.Notification
{
    public interface IPubNubConfiguration
    {
        string SubscribeKey { get; }

        string Uuid { get; }

        string GetChanel();
    }
}

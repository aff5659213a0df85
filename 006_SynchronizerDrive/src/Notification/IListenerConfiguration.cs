/*
 * Supplies the PubNub subscribe key, client Uuid and channel name.
 */
namespace Synchronizer.Drive.Notification;

public interface IListenerConfiguration
{
    string SubscribeKey { get; }
    string Uuid { get; }
    string GetChanel();
}

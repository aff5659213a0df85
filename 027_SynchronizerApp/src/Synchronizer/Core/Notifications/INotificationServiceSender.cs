/*
 * Sends a single file-info notification to a notification service.
 */
namespace Synchronizer.Core.Notifications;

public interface INotificationServiceSender
{
    void Send(FileInfoNotification notification);
}

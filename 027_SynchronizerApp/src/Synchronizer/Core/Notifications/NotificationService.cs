/*
 * Turns file notifications into CloudInfoEventArgs and raises NotificationReceived for listeners.
 * A rename builds the arguments with the old name and not the deleted flag; any other notification
 * builds them with the deleted flag and not the old name. With no subscribers, Send still builds
 * the arguments, and the null-conditional invoke then does nothing.
 */
using System;

namespace Synchronizer.Core.Notifications;

public class NotificationService : INotificationServiceListener, INotificationServiceSender {
    public event EventHandler<CloudInfoEventArgs> NotificationReceived;

    public void Send(FileInfoNotification notification) {
        CloudInfoEventArgs deletedArgs;

        if (notification.IsRenamed) {
            deletedArgs = new CloudInfoEventArgs(
                notification.Account,
                notification.FileKey,
                notification.Name,
                notification.OperationsCount,
                notification.OldName);
        }
        else {
            deletedArgs = new CloudInfoEventArgs(
                notification.Account,
                notification.FileKey,
                notification.Name,
                notification.OperationsCount,
                notification.IsDeleted);
        }

        OnNotifcationReceived(deletedArgs);
    }

    protected virtual void OnNotifcationReceived(CloudInfoEventArgs args) {
        NotificationReceived?.Invoke(this, args);
    }
}

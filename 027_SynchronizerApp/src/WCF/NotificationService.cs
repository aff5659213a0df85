/*
 * Receives file notifications through the service contract, turns each one into CloudInfoEventArgs
 * and raises NotificationReceived for listeners in the app. One shared instance serves all calls.
 * Because UseSynchronizationContext is off, handlers run on WCF worker threads rather than the UI
 * thread.
 */
using System;
using Synchronizer.Core.Notifications;
using MiraLor.WCF;
namespace SynchronizerApp.WCF
{
    [System.ServiceModel.ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class NotificationService : INotificationService, INotificationServiceListener
    {
        #region INotificationServiceListener

        public event EventHandler<CloudInfoEventArgs> NotificationReceived;

        #endregion

        #region INotificationService

        public void Send(FileInfoNotification notification)
        {
            CloudInfoEventArgs args;
            // A rename carries the old name, while any other notification carries the deleted flag
            // instead.
            if(notification.IsRenamed)
            {
                args = new CloudInfoEventArgs(notification.Account, notification.FileKey, notification.Name, notification.OperationsCount, notification.OldName);
            }
            else
            {
                args = new CloudInfoEventArgs(notification.Account, notification.FileKey, notification.Name, notification.OperationsCount, notification.IsDeleted);
            }
            OnNotifcationReceived(args);
        }
        #endregion

        protected virtual void OnNotifcationReceived(CloudInfoEventArgs args)
        {
            // If there are no subscribers, the notification is dropped.
            NotificationReceived?.Invoke(this, args);
        }
    }
}

/*
 * Raises plain notifications through one Prism interaction request, either from a public method or
 * from a bindable command. No callback is passed, so nothing is reported back to the caller when
 * the view finishes.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class NotificationDialogInteraction : INotificationDialogInteraction
    {
        private readonly InteractionRequest<Notification> request;
        private readonly DelegateCommand<Notification> showDialogCommand;

        public NotificationDialogInteraction()
        {
            request = new InteractionRequest<Notification>();

            // The command targets the public ShowDialog directly, since that method already takes
            // just the notification.
            showDialogCommand = new DelegateCommand<Notification>(ShowDialog);
        }

        public InteractionRequest<Notification> Request
        {
            get { return request; }
        }

        public void ShowDialog(Notification notification)
        {
            request.Raise(notification);
        }

        public DelegateCommand<Notification> ShowDialogCommand
        {
            get { return showDialogCommand; }
        }
    }
}

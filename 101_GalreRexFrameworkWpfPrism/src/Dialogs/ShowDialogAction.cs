/*
 * Trigger action that answers interaction request events with a message box. A DialogConfirmation
 * context gets the pressed button written to ConfirmResult, while any other Notification is just
 * shown. In both cases the request's callback runs after the box returns, and subclasses can swap
 * the box by overriding CreateDialog.
 */
using System.Windows;
using System.Windows.Interactivity;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class ShowDialogAction : TriggerAction<FrameworkElement>
    {
        public ShowDialogAction()
        {
            MessageBoxButton = MessageBoxButton.OK;
            MessageBoxImage = MessageBoxImage.Asterisk;
        }

        public MessageBoxButton MessageBoxButton { get; set; }

        public MessageBoxImage MessageBoxImage { get; set; }

        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs args)
            {
                // DialogConfirmation is tested first because it is itself a Notification and would
                // otherwise fall into the plain branch.
                if (args.Context is DialogConfirmation context)
                {
                    // Content that is not a string becomes null through the as cast rather than
                    // throwing.
                    var result = ShowDialog(context.Content as string, context.Title);
                    context.ConfirmResult = result;
                    args.Callback();
                }
                else if (args.Context is Notification notification)
                {
                    ShowDialog(notification.Content as string, notification.Title);
                    args.Callback();
                }
            }
        }

        private MessageBoxResult ShowDialog(string message, string caption)
        {
            MessageBoxResult result;

            var dialog = CreateDialog();

            var window = System.Windows.Window.GetWindow(AssociatedObject);
            // When the element sits in no window, the overload without an owner is used.
            if (window != null)
            {
                result = dialog.Show(window, message, caption, MessageBoxButton, MessageBoxImage);
            }
            else
            {
                result = dialog.Show(message, caption, MessageBoxButton, MessageBoxImage);
            }

            return result;
        }

        protected virtual IDialog CreateDialog()
        {
            return new MessageBoxDialog();
        }
    }
}

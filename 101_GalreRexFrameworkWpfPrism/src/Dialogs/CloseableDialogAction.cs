/*
 * Base trigger action that forwards interaction request events to a closeable dialog supplied by
 * the subclass through GetDialog. EventName picks the branch: "Raised" shows a DialogConfirmation
 * and "Closed" closes the dialog.
 */
using GalreRex.Framework.Wpf.Prism.Dialogs;
using Prism.Interactivity.InteractionRequest;
using System.Windows;
using System.Windows.Interactivity;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public abstract class CloseableDialogAction : TriggerAction<FrameworkElement>
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(CloseableDialogAction), new PropertyMetadata(null));

        protected abstract ICloseableDialog GetDialog();

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public CloseableDialogAction()
        {
            MessageBoxButton = MessageBoxButton.AdvancedCancel;
            MessageBoxImage = MessageBoxImage.Asterisk;
        }

        public MessageBoxButton MessageBoxButton { get; set; }

        public MessageBoxImage MessageBoxImage { get; set; }

        protected override void Invoke(object parameter)
        {
            if (parameter is InteractionRequestedEventArgs args)
            {
                // Any other EventName, including the null default, does nothing.
                switch (EventName)
                {
                    case "Raised":
                        if (args.Context is DialogConfirmation confirmation)
                        {
                            var dialog = GetDialog();
                            // Content must be non-null because ToString is called on it.
                            // ConfirmResult is set before Callback runs, so the raiser reads the
                            // pressed button.
                            confirmation.ConfirmResult = dialog.Show(System.Windows.Window.GetWindow(AssociatedObject), confirmation.Content.ToString(), confirmation.Title, MessageBoxButton, MessageBoxImage);
                            args.Callback();
                        }
                        break;
                    case "Closed":
                        // Close acts on whatever GetDialog returns at this moment, so closing an
                        // open dialog relies on GetDialog returning that same instance.
                        GetDialog().Close();
                        break;
                }
            }
        }
    }
}

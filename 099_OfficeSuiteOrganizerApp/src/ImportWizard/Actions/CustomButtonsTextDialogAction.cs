/*
 * Shows a message-box style dialog whose Yes and No button captions can come from the
 * interaction's notification.
 */
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.App.ImportWizard.Dialogs;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.ImportWizard.Actions;


public class CustomButtonsTextDialogAction : ShowMessageBoxDialogAction<CustomButtonsTextDialog, MessageBoxResult>
{
    /// <summary>
    /// The base action creates the dialog. This override only changes the button captions
    /// afterwards.
    /// </summary>
    protected override CustomButtonsTextDialog CreateDialog(InteractionRequestedEventArgs<MessageBoxResult> args)
    {
        CustomButtonsTextDialog dlg = base.CreateDialog(args);

        MessageBoxButton? msgBoxButton = this.MessageBoxButton;
        if (msgBoxButton != null)
        {
            MessageBoxButton messageBoxButton = msgBoxButton.Value;
        }

        MessageBoxImage? msgBoxImage = this.MessageBoxImage;
        if (msgBoxImage != null)
        {
            MessageBoxImage messageBoxImage = msgBoxImage.Value;
        }

        // Captions are copied only when the context is a CustomButtonsTextNotification. With any
        // other context, or none, the dialog keeps the default Yes and No captions from its
        // dependency properties. A null caption in the notification is copied as null.
        OfficeSuite.Organizer.Wpf.Core.CustomButtonsTextNotification notification = args.Context as OfficeSuite.Organizer.Wpf.Core.CustomButtonsTextNotification;
        if (notification != null)
        {
            dlg.YesButtonText = notification.YesButtonText;
            dlg.NoButtonText = notification.NoButtonText;
        }

        return dlg;
    }
}

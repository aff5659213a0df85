/*
 * Interaction for plain notifications, with a show method that takes no callback.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface INotificationDialogInteraction : IIteraction<Notification>
    {
        void ShowDialog(Notification notification);
    }
}

/*
 * Shared shape of the dialog interactions: a command to bind, and the request a view listens on.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IIteraction<T> where T: INotification
    {
        DelegateCommand<T> ShowDialogCommand { get; }

        InteractionRequest<T> Request { get; }
    }
}

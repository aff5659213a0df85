/*
 * Interaction that raises DialogConfirmation requests, adding a show method with a callback to the
 * request and command.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IConfirmationDialogInteraction : IIteraction<DialogConfirmation>
    {
        void ShowDialog(DialogConfirmation confirmation, Action<DialogConfirmation> callBack);
    }
}

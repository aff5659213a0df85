/*
 * Contract for a dialog that callers can open with a callback and close again later, each through
 * its own interaction request.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IClosableDialogInteraction
    {
        void ShowDialog(DialogConfirmation cancellation, Action<DialogConfirmation> callback);

        void CloseDialog();

        InteractionRequest<DialogConfirmation> OpenRequest { get; }

        InteractionRequest<DialogConfirmation> CloseRequest { get; }
    }
}

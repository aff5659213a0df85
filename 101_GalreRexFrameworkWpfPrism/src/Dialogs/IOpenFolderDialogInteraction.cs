/*
 * Interaction that raises folder-picker requests, with a show method that hands the filled
 * confirmation to a callback.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public interface IOpenFolderDialogInteraction : IIteraction<OpenFolderDialogConfirmation>
    {
        void ShowDialog(OpenFolderDialogConfirmation confirmation, Action<OpenFolderDialogConfirmation> callBack);
    }
}

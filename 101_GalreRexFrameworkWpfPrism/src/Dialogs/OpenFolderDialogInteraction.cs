/*
 * Raises folder-picker requests through one Prism interaction request, either from a public method
 * with a callback or from a bindable command. Both paths raise on the same Request instance.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class OpenFolderDialogInteraction : IOpenFolderDialogInteraction
    {
        private readonly DelegateCommand<OpenFolderDialogConfirmation> showDialogCommand;

        private readonly InteractionRequest<OpenFolderDialogConfirmation> request;

        public OpenFolderDialogInteraction()
        {
            showDialogCommand = new DelegateCommand<OpenFolderDialogConfirmation>(ShowDialog);
            request = new InteractionRequest<OpenFolderDialogConfirmation>();
        }

        public InteractionRequest<OpenFolderDialogConfirmation> Request
        {
            get { return request; }
        }

        public DelegateCommand<OpenFolderDialogConfirmation> ShowDialogCommand
        {
            get { return showDialogCommand; }
        }

        public void ShowDialog(OpenFolderDialogConfirmation confirmation, Action<OpenFolderDialogConfirmation> callBack)
        {
            request.Raise(confirmation, callBack);
        }

        /// <summary>
        /// Command target; with its empty callback, the chosen folder can only be read afterwards
        /// from the confirmation object that was passed in.
        /// </summary>
        private void ShowDialog(OpenFolderDialogConfirmation confirmation)
        {
            request.Raise(confirmation, c => { });
        }
    }
}

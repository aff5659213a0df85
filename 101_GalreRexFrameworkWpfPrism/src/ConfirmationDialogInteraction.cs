/*
 * Raises confirmation dialogs through one Prism interaction request that a view listens to. It is
 * reached either by a public method that takes a callback or by a bindable command, and both paths
 * raise on the same Request instance.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using System;

namespace GalreRex.Framework.Wpf.Prism
{
    public class ConfirmationDialogInteraction : IConfirmationDialogInteraction
    {
        private readonly DelegateCommand<DialogConfirmation> showDialogCommand;

        private readonly InteractionRequest<DialogConfirmation> request;

        public ConfirmationDialogInteraction()
        {
            showDialogCommand = new DelegateCommand<DialogConfirmation>(ShowDialog);
            request = new InteractionRequest<DialogConfirmation>();
        }

        public InteractionRequest<DialogConfirmation> Request
        {
            get { return request; }
        }

        public void ShowDialog(DialogConfirmation confirmation, Action<DialogConfirmation> callBack)
        {
            request.Raise(confirmation, callBack);
        }

        public DelegateCommand<DialogConfirmation> ShowDialogCommand
        {
            get { return showDialogCommand; }
        }

        /// <summary>
        /// Backs the command, and its empty callback means a command caller can read the result
        /// only from the confirmation object itself.
        /// </summary>
        private void ShowDialog(DialogConfirmation confirmation)
        {
            request.Raise(confirmation, c => { });
        }
    }
}

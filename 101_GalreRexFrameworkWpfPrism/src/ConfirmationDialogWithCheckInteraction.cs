/*
 * Uses the same raising pattern as the plain confirmation interaction, typed for
 * DialogWithCheckConfirmation, whose ConfirmResult is a MessageBoxWithCheckResult and which
 * carries CheckboxText. The public method and the command both raise on one shared request.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using GalreRex.Framework.Wpf.Prism.Dialogs;
using System;

namespace GalreRex.Framework.Wpf.Prism
{
    public class ConfirmationDialogWithCheckInteraction : IConfirmationDialogInteraction<DialogWithCheckConfirmation>
    {
        private readonly DelegateCommand<DialogWithCheckConfirmation> showDialogCommand;

        private readonly InteractionRequest<DialogWithCheckConfirmation> request;
        public ConfirmationDialogWithCheckInteraction()
        {
            showDialogCommand = new DelegateCommand<DialogWithCheckConfirmation>(ShowDialog);
            request = new InteractionRequest<DialogWithCheckConfirmation>();
        }

        public InteractionRequest<DialogWithCheckConfirmation> Request
        {
            get { return request; }
        }

        public void ShowDialog(DialogWithCheckConfirmation confirmation, Action<DialogWithCheckConfirmation> callBack)
        {
            request.Raise(confirmation, callBack);
        }

        public DelegateCommand<DialogWithCheckConfirmation> ShowDialogCommand
        {
            get { return showDialogCommand; }
        }

        /// <summary>
        /// Target of ShowDialogCommand; it raises with a no-op callback, so after a command-driven
        /// dialog the outcome is found only in the ConfirmResult of the object that was passed in.
        /// </summary>
        private void ShowDialog(DialogWithCheckConfirmation confirmation)
        {
            request.Raise(confirmation, c => { });
        }
    }
}

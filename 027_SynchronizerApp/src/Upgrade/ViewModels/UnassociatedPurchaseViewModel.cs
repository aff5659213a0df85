/*
 * Backs a dialog about a purchase that is not linked to an account. It shows the user passed in
 * the dialog parameters and offers a contact-support action that opens the help center and then
 * closes the dialog.
 */
using MiraLor.Help;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using SynchronizerApp.Dialogs.DialogParameters;
using System;
using System.Windows.Input;

namespace SynchronizerApp.Upgrade.ViewModels
{
    public class UnassociatedPurchaseViewModel : DialogAware
    {
        private readonly ILogger logger;
        private readonly HelpCenter helpCenter;

        public UnassociatedPurchaseViewModel(HelpCenter helpCenter, ILogger logger)
        {
            this.logger = logger;
            this.helpCenter = helpCenter;
            ContactSupportCommand = new DelegateCommand(ContactSupport);
        }

        public string User { get; private set; }

        public ICommand ContactSupportCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Other parameter types leave User unchanged; base.OnDialogOpened runs in either case.
            if (parameters is UnassociatedPurchaseDialogParameters contactSupportDialogParameters)
            {
                User = contactSupportDialogParameters.User;
            }

            base.OnDialogOpened(parameters);
        }

        /// <summary>
        /// Because this is async void, an error from Open would not reach the caller, so it is
        /// caught and logged here. The finally block closes the dialog with a null result whether
        /// Open succeeded or failed.
        /// </summary>
        private async void ContactSupport()
        {
            try
            {
                await helpCenter.Open();
            }
            catch (Exception e)
            {
                logger.LogError($"Failed to open Contact Support: {e}");
            }
            finally
            {
                RaiseRequestClose(null);
            }
        }
    }
}

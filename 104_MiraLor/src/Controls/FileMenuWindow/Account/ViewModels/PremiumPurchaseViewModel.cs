/*
 * Backs the account entry for a premium user: the manage-account and sign-in commands, plus the
 * current user. Both commands are disabled while IsBusy is true, and ObservesProperty re-queries
 * their CanExecute whenever IsBusy changes.
 */
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.Account.ViewModels
{
    public class PremiumPurchaseViewModel : PurchaseViewModel
    {
        private readonly IDialogsService dialogsService;
        private bool isBusy;

        public PremiumPurchaseViewModel(
            Action manageAccount,
            IDialogsService dialogsService,
            Func<UserInfo> currentUserFactory)
        {
            ManageAccountCommand = new DelegateCommand(manageAccount, () => !IsBusy).ObservesProperty(() => IsBusy);
            SignInCommand = new DelegateCommand(SignIn, () => !IsBusy).ObservesProperty(() => IsBusy);
            this.dialogsService = dialogsService;

            // The factory is called once, so CurrentUser is a snapshot that later sign-ins do not
            // update.
            CurrentUser = currentUserFactory();
        }

        public ICommand ManageAccountCommand { get; }

        public ICommand SignInCommand { get; }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                SetProperty(ref isBusy, value, nameof(IsBusy));
            }
        }

        public UserInfo CurrentUser { get; }

        /// <summary>
        /// IsBusy is true only while ShowLoginDialog runs, and both commands are disabled for that
        /// span.
        /// </summary>
        private void SignIn()
        {
            IsBusy = true;
            var parameters = new LoginDialogParameters("Account");
            dialogsService.ShowLoginDialog(parameters);
            IsBusy = false;
        }
    }
}

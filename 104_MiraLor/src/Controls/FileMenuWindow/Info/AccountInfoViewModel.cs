/*
 * View model for the account info page that exposes the shared BrivoVia singleton and a sign-in
 * view model, which is created on first read and then reused.
 */
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.Info
{
    public class AccountInfoViewModel: ViewModelBase
    {
        private SignInViewModelBase _signInViewModel;

        /// <summary>
        /// Exposes the shared BrivoVia instance for binding.
        /// </summary>
        public BrivoVia.BrivoVia BrivoViaInstance
        {
            get
            {
                return BrivoVia.BrivoVia.Instance;
            }
        }

        public SignInViewModelBase SignInViewModel
        {
            get
            {
                return _signInViewModel ?? (_signInViewModel = new SignInViewModelBase());
            }
        }
    }
}

/*
 * Backs the file menu by tracking which sub menu is shown, turning outside open requests into a
 * sub menu choice, creating the account view model on demand, and mirroring whether the current
 * user's alias is verified. The verified flag is read from the shared BrivoVia user at
 * construction and again whenever its UserInfoChanged event fires. Selecting the Account sub menu
 * starts an account refresh if the refresh command allows it. The account view model is therefore
 * created no later than the first time that page is selected.
 */
using GalaSoft.MvvmLight;
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.Localization;
using MiraLor.Utils.Analytics;
using MiraLor.NewFeatures;

namespace OfficeSuite.Mail.Wpf.ViewModels
{
    public class FileMenuViewModel : ViewModelBase
    {
        #region Variables

        private FileMenuAccountViewModel _fileMenuAccountViewModel;
        /// <summary>
        /// True when no user is logged in; otherwise a copy of the current alias's verification
        /// state, kept current by SetIsVerified.
        /// </summary>
        private bool _isVerified;

        #endregion

        #region Constructor

        public FileMenuViewModel()
        {
            // Selecting Info here never touches the account view model, because only the Account
            // page triggers a refresh.
            this.SelectedSubMenu = FileSubMenu.Info;
            this.AboutViewModel = new FileMenuAboutViewModel();

            // Reads the verification state once at construction; later changes arrive through the
            // event subscribed below.
            this.SetIsVerified();

            // This handler is never removed, so the shared BrivoVia instance keeps this view
            // model alive.
            BrivoVia.Instance.UserInfoChanged += this.Instance_UserInfoChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The currently selected sub menu item.
        /// </summary>
        private FileSubMenu selectedSubMenu;
        public FileSubMenu SelectedSubMenu
        {
            get { return selectedSubMenu; }
            set
            {
                // Reselecting the page already shown is ignored, so it causes no refresh and no
                // change notification.
                if (value != selectedSubMenu)
                {
                    selectedSubMenu = value;

                    // Reading FileMenuAccountViewModel here creates it on first use. The refresh
                    // is started before the change notification, so listeners learn of the new
                    // page only after Execute has returned.
                    if (this.selectedSubMenu == FileSubMenu.Account &&
                        this.FileMenuAccountViewModel.RefreshAccountInfoCommand.CanExecute(null))
                    {
                        this.FileMenuAccountViewModel.RefreshAccountInfoCommand.Execute(null);
                    }

                    this.RaisePropertyChanged("SelectedSubMenu");
                }
            }
        }

        /// <summary>
        /// A menu item in the file menu to be selected when the menu is opened.
        /// </summary>
        public StartFileMenuItems SelectMenuRequest
        {
            // The getter always returns NA, so the property acts as a one-shot request rather than
            // stored state.
            get { return StartFileMenuItems.NA; }
            set
            {
                // Info, Profile, About and Settings change the page, and Profile maps to Account,
                // which also triggers the account refresh. NA, Share, Send, NewFromExisting and
                // PendingAlias leave the selection as it is, and any value not listed falls
                // through with no effect.
                switch (value)
                {
                    case StartFileMenuItems.NA:
                        {
                            break;
                        }
                    case StartFileMenuItems.Info:
                        {
                            this.SelectedSubMenu = FileSubMenu.Info;
                            break;
                        }
                    case StartFileMenuItems.Profile:
                        {
                            this.SelectedSubMenu = FileSubMenu.Account;
                            break;
                        }
                    case StartFileMenuItems.Share:
                        {
                            break;
                        }
                    case StartFileMenuItems.Send:
                        {
                            break;
                        }
                    case StartFileMenuItems.NewFromExisting:
                        {
                            break;
                        }
                    case StartFileMenuItems.PendingAlias:
                        {
                            break;
                        }
                    case StartFileMenuItems.About:
                        {
                            this.SelectedSubMenu = FileSubMenu.About;
                            break;
                        }
                    case StartFileMenuItems.Settings:
                        {
                            this.SelectedSubMenu = FileSubMenu.Settings;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// The FileMenuAccountViewModel used to edit different aspects of the account's details.
        /// </summary>
        public FileMenuAccountViewModel FileMenuAccountViewModel
        {
            get
            {
                // Created on first read and reused afterwards; it receives its own new
                // Localization and Analytics objects.
                if (this._fileMenuAccountViewModel == null)
                {
                    this._fileMenuAccountViewModel = new FileMenuAccountViewModel(new Localization(), new Analytics());
                }

                return this._fileMenuAccountViewModel;
            }
        }

        /// <summary>
        /// If the current user's alias is verified.
        /// </summary>
        public bool IsVerified
        {
            get
            {
                return this._isVerified;
            }
            set
            {
                if (this._isVerified != value)
                {
                    this._isVerified = value;
                    this.RaisePropertyChanged("IsVerified");
                }
            }
        }

        public FileMenuAboutViewModel AboutViewModel { get; private set; }

        #endregion

        #region Private functions

        private void SetIsVerified()
        {
            // A logged-out user counts as verified. For example, no login gives IsVerified true,
            // and a logged-in user with an unverified alias gives false.
            if (BrivoVia.Instance.CurrentUser.IsLogged)
            {
                this.IsVerified = BrivoVia.Instance.CurrentUser.IsCurrentAliasVerified;
            }
            else
            {
                this.IsVerified = true;
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Set the verification state for the current alias.
        /// </summary>
        private void Instance_UserInfoChanged(UserInfo newUserInfo)
        {
            // The passed user info is not used; the state is read again from the shared instance's
            // current user.
            this.SetIsVerified();
        }

        #endregion
    }
}

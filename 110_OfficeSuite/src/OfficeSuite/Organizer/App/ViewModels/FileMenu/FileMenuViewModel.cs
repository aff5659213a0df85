/*
 * Backs the application's File menu. It tracks which sub-page is showing (Info, Account, About or
 * Settings) and keeps IsVerified in step with the current user and application mode.
 * SelectMenuRequest translates StartFileMenuItems requests into SelectedSubMenu, and changing
 * SelectedSubMenu refreshes the Account page or loads the About page's what's-new content.
 * SetIsVerified computes IsVerified once in the constructor and again on each BrivoVia user-info
 * or mode change. Upgrade and trial state are read straight through from the injected services.
 */
using QuareFen.Core.Contracts;
using MSApp;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.EventArguments;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings;
using OfficeSuite.Organizer.App.Views.Settings;
using Prism.Events;
using Prism.Mvvm;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu
{
    public class FileMenuViewModel : BindableBase
    {
        private FileMenuAccountViewModel _fileMenuAccountViewModel;
        private MailFileMenuSettingsViewModel _fileMenuSettingsViewModel;
        private bool _isVerified;
        /// <summary>
        /// Read once from the provider at construction and never reassigned in this class. It is
        /// passed to the About page each time that page is selected.
        /// </summary>
        private string _language;

        private readonly MailFileMenuSettingsViewModel mailFileMenuSettingsViewModel;
        private readonly IUpgrader upgrader;
        private readonly ITrialAvailability trialAvailability;

        /// <summary>
        /// Subscribes to static BrivoVia events and never unsubscribes, so the BrivoVia instance
        /// keeps every FileMenuViewModel alive; create one per window, not per opening.
        /// </summary>
        public FileMenuViewModel(
            FourLetterLanguageProvider twoLanguageLetterProvider,
            FileMenuAboutViewModel aboutViewModel,
            MailFileMenuSettingsViewModel mailFileMenuSettingsViewModel,
            IUpgrader upgrader,
            ITrialAvailability trialAvailability)
        {
            // This runs before AboutViewModel is assigned. That is fine, because Info takes
            // neither the Account branch nor the About branch of the setter.
            SelectedSubMenu = FileSubMenu.Info;
            AboutViewModel = aboutViewModel;
            _language = twoLanguageLetterProvider.Code;
            this.mailFileMenuSettingsViewModel = mailFileMenuSettingsViewModel;
            this.upgrader = upgrader;
            this.trialAvailability = trialAvailability;
            // The options are initialized before this same instance is exposed as
            // FileMenuSettingsViewModel at the end of the constructor.
            this.mailFileMenuSettingsViewModel.InitializeOptions();
            SetIsVerified();

            BrivoVia.Instance.UserInfoChanged += Instance_UserInfoChanged;
            BrivoVia.Instance.ApplicationMode.ModeChanged += ApplicationMode_ModeChanged;

            FileMenuSettingsViewModel = mailFileMenuSettingsViewModel;
        }

        private FileSubMenu selectedSubMenu;
        public FileSubMenu SelectedSubMenu
        {
            get { return selectedSubMenu; }
            set
            {
                // Reselecting the current page does nothing: no refresh, no what's-new reload and
                // no notification.
                if (value != selectedSubMenu)
                {
                    selectedSubMenu = value;
                    // Reading FileMenuAccountViewModel here creates it on first use. If the
                    // refresh command refuses to run, the selection still changes and notifies.
                    if (selectedSubMenu == FileSubMenu.Account &&
                        FileMenuAccountViewModel.RefreshAccountInfoCommand.CanExecute(null))
                    {
                        FileMenuAccountViewModel.RefreshAccountInfoCommand.Execute(null);
                    }
                    else if (selectedSubMenu == FileSubMenu.About)
                    {
                        // The what's-new content is reloaded on every switch to About, not only
                        // the first.
                        AboutViewModel.WhatIsNewViewModel.InitializeWhatIsNew(_language);
                    }
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The getter always returns the enum default, so bindings can push a request but never
        /// read the current page back. A value with no case, such as Options, leaves
        /// SelectedSubMenu unchanged.
        /// </summary>
        public StartFileMenuItems SelectMenuRequest
        {
            get { return default(StartFileMenuItems); }
            set
            {
                switch (value)
                {
                    case StartFileMenuItems.Info:
                        SelectedSubMenu = FileSubMenu.Info;
                        break;
                    case StartFileMenuItems.Account:
                        SelectedSubMenu = FileSubMenu.Account;
                        break;
                    case StartFileMenuItems.About:
                        SelectedSubMenu = FileSubMenu.About;
                        break;
                    case StartFileMenuItems.Settings:
                        SelectedSubMenu = FileSubMenu.Settings;
                        break;
                }
            }
        }

        public ICommand UpgradeCommand => upgrader.GoPremiumCommand;

        /// <summary>
        /// Queried anew on every read. This class raises no change notification for it.
        /// </summary>
        public bool IsTrialAvailable => trialAvailability.IsTrialAvailable();

        public FileMenuAccountViewModel FileMenuAccountViewModel
        {
            get
            {
                // Created lazily on first access, then reused for the life of this view model.
                if (_fileMenuAccountViewModel == null)
                {
                    _fileMenuAccountViewModel = new FileMenuAccountViewModel(new Analytics());
                }

                return _fileMenuAccountViewModel;
            }
        }

        public MailFileMenuSettingsViewModel FileMenuSettingsViewModel { get; }

        public bool IsVerified
        {
            get { return _isVerified; }
            set
            {
                if (_isVerified != value)
                {
                    _isVerified = value;
                    RaisePropertyChanged();
                }
            }
        }

        public FileMenuAboutViewModel AboutViewModel { get; private set; }

        private void SetIsVerified()
        {
            // A logged-in user takes the alias-verification flag. A logged-out user in premium
            // mode counts as unverified, and one in any other mode counts as verified. For
            // example, logged out with IsPremium true gives IsVerified false.
            if (BrivoVia.Instance.CurrentUser.IsLogged)
            {
                IsVerified = BrivoVia.Instance.CurrentUser.IsCurrentAliasVerified;
            }
            else if (BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                IsVerified = false;
            }
            else
            {
                IsVerified = true;
            }
        }

        private void Instance_UserInfoChanged(object sender, UserInfoArgs newUserInfo)
        {
            SetIsVerified();
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            SetIsVerified();
        }
    }
}

/*
 * Backs the dialog shown when a partner trial ends. On open it reads the partner monetization
 * configuration to decide whether the in-app trial is consumed, and it refreshes the login state.
 * Four commands follow. Activating a key and signing in each show another dialog, then close this
 * one if the application mode is premium afterwards. Upgrading hands off to the upgrader's
 * command, and signing out awaits logout. IsBusy is set only during sign-out, and while it is true
 * it disables the key, sign-in and sign-out commands but not upgrade.
 */
using System.Windows;
using MiraLor.TagManager.Providers.PartnerMonetization;
using MiraLor.Settings.StandaloneTrial;
using MiraLor.AppMode;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using OfficeSuite.TagManager.PartnerMonetization;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.PartnerMonetization
{
    internal class PartnerTrialEndDialogViewModel : DialogAware
    {
        /// <summary>
        /// Passed as the trigger label in the parameters of both dialogs this one opens.
        /// </summary>
        private const string TriggeredBy = "Partner Trial End dialog";

        private readonly IActivateKeyDialogService activateKeyDialogService;
        private readonly IUpgrader upgrader;
        private readonly IStandaloneTrialSettingsService standaloneTrialSettingsService;
        private readonly IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider;
        private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
        private readonly IDialogsService dialogsService;
        private readonly IApplicationMode applicationMode;

        private bool isTrialConsumed;
        private bool isBusy;

        public PartnerTrialEndDialogViewModel(
            IActivateKeyDialogService activateKeyDialogService,
            IUpgrader upgrader,
            IStandaloneTrialSettingsService standaloneTrialSettingsService,
            IPartnerMonetizationConfigProvider partnerMonetizationConfigProvider,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            IDialogsService dialogsService,
            IApplicationMode applicationMode)
        {
            this.activateKeyDialogService = activateKeyDialogService;
            this.upgrader = upgrader;
            this.standaloneTrialSettingsService = standaloneTrialSettingsService;
            this.partnerMonetizationConfigProvider = partnerMonetizationConfigProvider;
            this.brivoViaService = brivoViaService;
            this.dialogsService = dialogsService;
            this.applicationMode = applicationMode;

            // ObservesProperty re-evaluates CanExecute whenever IsBusy changes, so these three
            // commands are disabled while sign-out runs; UpgradeCommand below has no such guard.
            ActivateKeyCommand = new DelegateCommand(ActivateKey, () => !IsBusy).ObservesProperty(() => IsBusy);
            UpgradeCommand = new DelegateCommand(Upgrader);
            SignInCommand = new DelegateCommand(SignIn, () => !IsBusy).ObservesProperty(() => IsBusy);
            SignOutCommand = new DelegateCommand(SignOut, () => !IsBusy).ObservesProperty(() => IsBusy);
        }

        public bool IsTrialConsumed
        {
            get { return isTrialConsumed; }
            set { SetProperty(ref isTrialConsumed, value); }
        }

        /// <summary>
        /// Read live from the account service with no backing field, so bound UI only updates when
        /// RaisePropertyChanged(nameof(IsLoggedIn)) is raised explicitly, as the open, key, sign-in
        /// and sign-out paths do.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return this.brivoViaService.User.IsLogged; }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public System.Windows.Input.ICommand ActivateKeyCommand { get; }
        public System.Windows.Input.ICommand UpgradeCommand { get; }
        public System.Windows.Input.ICommand SignInCommand { get; }
        public System.Windows.Input.ICommand SignOutCommand { get; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            OfficeSuite.TagManager.PartnerMonetization.PartnerMonetizationWithTrialConfiguration config = partnerMonetizationConfigProvider.GetPartnerMonetizationConfiguration();

            // Consumption is checked for the trial named in the configuration fetched at open
            // time, so later config changes are not reflected until the dialog reopens.
            IsTrialConsumed = standaloneTrialSettingsService.IsTrialConsumed(config.TrialInApp);
            RaisePropertyChanged(nameof(IsLoggedIn));
        }

        private void Upgrader()
        {
            upgrader.GoPremiumCommand.Execute(null);
        }

        private void ActivateKey()
        {
            ActivateKeyDialogParameters parameters = new ActivateKeyDialogParameters(TriggeredBy);

            // Premium mode is checked only after the key dialog call returns; a successful
            // activation then closes this dialog with a null result.
            activateKeyDialogService.ShowActivateWithKeyDialog(parameters);

            if (applicationMode.IsPremium)
            {
                RaiseRequestClose(null);
            }

            RaisePropertyChanged(nameof(IsLoggedIn));
        }

        private void SignIn()
        {
            // Same pattern as ActivateKey: signing in may grant premium, which is checked after
            // the login dialog call returns.
            dialogsService.ShowLoginDialog(new LoginDialogParameters(TriggeredBy));

            if (applicationMode.IsPremium)
            {
                RaiseRequestClose(null);
            }

            RaisePropertyChanged(nameof(IsLoggedIn));
        }

        /// <summary>
        /// IsBusy is cleared in finally, so the three guarded commands re-enable even if TryLogout
        /// throws.
        /// </summary>
        private async void SignOut()
        {
            IsBusy = true;
            try
            {
                await brivoViaService.TryLogout();
                RaisePropertyChanged(nameof(IsLoggedIn));
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}

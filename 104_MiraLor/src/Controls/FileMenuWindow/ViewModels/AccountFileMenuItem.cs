using System;
using MiraLor.AutoUpdate;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.TagManager.Providers.AIAssistant;
using Prism.Commands;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// File menu page for the signed-in account: the account service, the application mode, and
    /// the update channel and beta information that the About page shows too. Sign in opens the
    /// login dialog while no one is signed in; Sign out signs the user out while one is.
    /// </summary>
    public class AccountFileMenuItem : FileMenuItem
    {
        private const string AccountTitleResourceKey = "miStartFileMenuAccount";
        private const string AccountAutomationId = "AccountItem";

        public AccountFileMenuItem(
            MiraLor.BrivoVia.BrivoVia brivoVia,
            AppMode.ApplicationMode applicationMode,
            IAppInfo appInfo,
            IDialogsService dialogsService,
            IUpdateChannelStore updateChannelStore,
            Func<IBetaChannelViewModel> betaChannelViewModel,
            IAIAssistantConfigProvider aiAssistantConfigProvider) :
            base("Account", AccountAutomationId, AccountTitleResourceKey)
        {
            BrivoVia = brivoVia;
            ApplicationMode = applicationMode;
            AccountInfoViewModel = new AccountInfoViewModel(updateChannelStore, betaChannelViewModel, applicationMode);
            InitCommands(brivoVia, dialogsService);
        }

        /// <summary>
        /// The form that the Organizer's and the common file menus call: the page's labels, the
        /// account service and the application mode services of the container.
        /// </summary>
        public AccountFileMenuItem(
            AccountFileMenuItemLabels labels,
            QuareFen.BrivoVia.IBrivoViaService brivoViaService,
            AppMode.IApplicationModeViewModel applicationModeViewModel,
            AppMode.IApplicationMode applicationModeService,
            QuareFen.Constants.AppInfo.BrivoViaAppInfo appInfo,
            IDialogsService dialogsService,
            IUpdateChannelStore updateChannelStore,
            Func<IBetaChannelViewModel> betaChannelViewModel,
            Partners.IPartnerProvider partnerProvider,
            Func<MiraLor.BrivoVia.UserInfo> currentUserFactory,
            Dialogs.GoPremium.FunctionalitySupport.IFunctionalitySupport functionalitySupport,
            MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker) :
            base("Account", labels.AutomationId, labels.TitleResourceKey)
        {
            BrivoVia = brivoViaService as MiraLor.BrivoVia.BrivoVia;
            ApplicationMode = applicationModeService as AppMode.ApplicationMode;
            AccountInfoViewModel = new AccountInfoViewModel(updateChannelStore, betaChannelViewModel, applicationModeService);
            InitCommands(brivoViaService, dialogsService);
        }

        public MiraLor.BrivoVia.BrivoVia BrivoVia { get; }

        public AppMode.ApplicationMode ApplicationMode { get; }

        public AccountInfoViewModel AccountInfoViewModel { get; }

        public DelegateCommand SignInCommand { get; private set; }

        public DelegateCommand SignOutCommand { get; private set; }

        /// <summary>
        /// Each command is available in its login state; a change of user raises them again, and
        /// BrivoVia, so that the page reads the account again.
        /// </summary>
        private void InitCommands(IBrivoViaService brivoViaService, IDialogsService dialogsService)
        {
            SignInCommand = new DelegateCommand(() => dialogsService.ShowLoginDialog(new LoginDialogParameters("Account")), () => !brivoViaService.User.IsLogged);
            SignOutCommand = new DelegateCommand(async () => await brivoViaService.TryLogout(), () => brivoViaService.User.IsLogged);
            brivoViaService.UserInfoChanged += (sender, args) =>
            {
                RaisePropertyChanged(nameof(BrivoVia));
                SignInCommand.RaiseCanExecuteChanged();
                SignOutCommand.RaiseCanExecuteChanged();
            };
        }
    }
}

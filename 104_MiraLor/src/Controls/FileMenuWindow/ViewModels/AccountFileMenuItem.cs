using System;
using MiraLor.AutoUpdate;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers.AIAssistant;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// File menu page for the signed-in account: the account service, the application mode, and
    /// the update channel and beta information that the About page shows too.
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
        }

        public MiraLor.BrivoVia.BrivoVia BrivoVia { get; }

        public AppMode.ApplicationMode ApplicationMode { get; }

        public AccountInfoViewModel AccountInfoViewModel { get; }
    }
}

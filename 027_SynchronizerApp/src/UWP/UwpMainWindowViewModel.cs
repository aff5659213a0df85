/*
 * Adds store-backed upgrade handling to the main window view model. InitCore runs base
 * initialization, queries the store for the subscription product, marks upgrade as available and
 * then starts the tag manager through the main dispatcher. The upgrade command sends
 * device-limited users to account management and everyone else to a single go-premium wizard.
 * IsGettingSubscription disables the command while a store lookup is in progress. The wizard's
 * close callback clears the window reference so that a later click can open a new wizard.
 */
namespace SynchronizerApp.UWP
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Framework.Wpf.DialogService;
    using MiraLor.AppMode;
    using MiraLor.Cloud;
    using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
    using MiraLor.BrivoVia;
    using MiraLor.OfficeSuiteUrl;
    using MiraLor.SingleSign;
    using MiraLor.TagManager;
    using MiraLor.Utils.Analytics;
    using MiraLor.WindowsStore;
    using OfficeSuite.Localization;
    using OfficeSuite.BrivoVia.Contracts;
    using Prism.Commands;
    using Synchronizer.Common.Events;
    using Synchronizer.Core;
    using Synchronizer.Core.Synchronization;
    using Synchronizer.Core.Threading;
    using Synchronizer.FileSystem;
    using Synchronizer.Storage;
    using Synchronizer.Storage.Contracts;
    using Synchronizer.WCF.Services;
    using Synchronizer.WindowsIntegration.FileExplorer;
    using SynchronizerApp.DialogServices;
    using SynchronizerApp.Dialogs.DialogParameters;
    using SynchronizerApp.Services;
    using SynchronizerApp.Upgrade.Views;
    using SynchronizerApp.ViewModels;
    using global::Windows.Services.Store;

#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    /// <summary>
    /// goPremiumWindow, dialogService and AppMode, used below, are inherited rather than declared
    /// here.
    /// </summary>
    public class UwpMainWindowViewModel : MainWindowViewModel
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    {
        /// <summary>
        /// Queried both during InitCore and again on every go-premium request for the sellable
        /// product.
        /// </summary>
        private readonly IMicrosoftStore store;
        // The suite's subscription, the product the store is asked for (as the go-premium wizard asks).
        private readonly IInAppProvider inAppProvider = new OfficeSuiteInAppProvider();
        /// <summary>
        /// Its string argument names what triggered the upgrade and is passed unchanged into the
        /// wizard parameters.
        /// </summary>
        private readonly DelegateCommand<string> upgradeCommand;
        private readonly ITagManagerSynchronizer tagManager;
        /// <summary>
        /// Kept locally so InitCore can hand the tag manager start to the main dispatcher.
        /// </summary>
        private readonly QuareFen.Core.Contracts.Interfaces.IDispatcher mainDispatcher;

        /// <summary>
        /// True only while ShowGoPremium is fetching the product; CanUpgrade reads it to block a
        /// second concurrent lookup.
        /// </summary>
        private bool isGettingSubscription;

        public UwpMainWindowViewModel(
            IFileSystemFacade fileSystem,
            BrivoVia brivoVia,
            Func<ISyncUser, MainSyncFolder> mainSyncFolderFactory,
            Func<ISyncUser, RecentFilesViewModel> recentFilesViewModelFactory,
            IFiles files,
            Mover mover,
            ISettingsRepository settingsRepository,
            IAccountInfoRepository accountInfoRepository,
            QuareFen.Core.Contracts.Interfaces.IDispatcher mainDispatcher,
            IDialogService dialogService,
            IWebUrlBuilder webUrlBuilder,
            AsyncProcessStarter processStarter,
            SingleThreadTaskScheduler syncTaskScheduler,
            IPendingNodeRepository pendingNodeRepository,
            ICloudStorageRepository cloudStorageRepository,
            IDBCleaner dbCleaner,
            ApplicationMode appMode,
            IFolderCustomSettings folderCustomSettings,
            ITrialAvailability trialAvailability,
            IAnalytics analytics,
            IEventPublisher eventPublisher,
            ILogger logger,
            IMicrosoftStore store,
            ServicesHost serviceHost,
            MiraLor.Help.HelpCenter helpCenter,
            MiraLor.TagManager.Providers.AppLinks.ICartLinksConfigProvider linksService,
            FileShareService fileShareService,
            ITagManagerSynchronizer tagManager,
            Func<SingleSign> singleSignFactory,
            SynchronizerApp.Web.ISynchronizerUrlBuilder synchronizerUrlBuilder,
            MiraLor.Controls.Dialogs.PersonalPromo.IPersonalPromoConfigProvider personalPromoConfigProvider,
            MiraLor.TagManager.Providers.ABTests.IABTestGroup abTestGroupProvider,
            MiraLor.TagManager.Providers.InApps.IFeaturedInApp featuredInApp)
            : base(fileSystem, brivoVia, mainSyncFolderFactory, recentFilesViewModelFactory, files, mover, settingsRepository, accountInfoRepository, mainDispatcher, dialogService, processStarter, syncTaskScheduler, pendingNodeRepository, cloudStorageRepository, dbCleaner, appMode, folderCustomSettings, webUrlBuilder, trialAvailability, analytics, eventPublisher, logger, serviceHost, helpCenter, linksService, fileShareService, singleSignFactory, synchronizerUrlBuilder, personalPromoConfigProvider, abTestGroupProvider, featuredInApp)
        {
            this.store = store;
            this.mainDispatcher = mainDispatcher;
            this.tagManager = tagManager;
            // Stays false until InitCore has completed its store query.
            this.IsUpgradeAvailable = false;

            // ObservesProperty re-evaluates CanUpgrade whenever IsGettingSubscription raises a
            // change, so the command disables itself during the lookup and re-enables afterwards.
            this.upgradeCommand = new DelegateCommand<string>(this.Upgrade, this.CanUpgrade).ObservesProperty(() => this.IsGettingSubscription);
        }

        private bool IsGettingSubscription
        {
            get => this.isGettingSubscription;
            // SetProperty raises the change notification that the command observes; a plain field
            // write would leave the command state stale.
            set => this.SetProperty(ref this.isGettingSubscription, value);
        }

        public override ICommand UpgradeCommand => this.upgradeCommand;

        /// <summary>
        /// Order matters: base initialization must succeed first, then the store query, and only
        /// then does upgrade become available.
        /// </summary>
        protected override async Task InitCore(ISyncUser syncUser)
        {
            await base.InitCore(syncUser);

            // The product is discarded here; the call only has to complete. If it throws,
            // IsUpgradeAvailable stays false and the tag manager is never started.
            await this.store.GetSellableProductAsync(this.inAppProvider.Get());

            this.IsUpgradeAvailable = true;

            // The returned value is not awaited, so InitCore completes without waiting for the tag
            // manager to start.
            this.mainDispatcher.InvokeAsync(async () => await this.tagManager.Start());
        }

        /// <summary>
        /// async void to fit the command's Action&lt;string&gt; signature.
        /// </summary>
        private async void Upgrade(string clickedBy)
        {
            // Users restricted by the device limit are sent to account management instead of a
            // purchase wizard.
            if (this.AppMode.IsRestrictedByDeviceLimit)
            {
                await this.ManageAccount();
            }
            else
            {
                await this.ShowGoPremium(clickedBy);
            }
        }

        /// <summary>
        /// The click source is ignored; only an in-progress product lookup disables the command.
        /// </summary>
        private bool CanUpgrade(string clickedBy)
        {
            return !this.IsGettingSubscription;
        }

        private async Task ShowGoPremium(string clickedBy)
        {
            // An open wizard is brought forward instead of opening a second one. The reference is
            // reset only by GoPremiumClosedCallback.
            if (this.goPremiumWindow != null)
            {
                this.goPremiumWindow.BringWindowToFront();
            }
            else
            {
                try
                {
                    // Set before the await, and reset in the finally even if the store call
                    // throws. It covers only the lookup and the dialog call, not the wizard's
                    // lifetime.
                    this.IsGettingSubscription = true;

                    // Fetched again on each click rather than reusing the InitCore result.
                    StoreProduct product = await this.store.GetSellableProductAsync(this.inAppProvider.Get());
                    if (product != null)
                    {
                        // The wizard receives the store product, the four-letter language code and
                        // the click source.
                        UwpGoPremiumDialogParameters goPremiumDialogParameters = new UwpGoPremiumDialogParameters(product, FourLetterLanguageProvider.Instance.Code, clickedBy);
                        // The close callback is registered here, so the reference stored now is
                        // cleared once the wizard closes.
                        this.goPremiumWindow = this.dialogService.ShowGoPremiumWizard(goPremiumDialogParameters, this.GoPremiumClosedCallback);
                    }
                    else
                    {
                        // No product means no window is stored, so the next click retries the
                        // lookup.
                        this.dialogService.ShowInfoNotification(LocalizersRegistry.Localize("OSS_FailedToFindWindowsStoreProduct"), LocalizersRegistry.Localize("OSS_MessageBoxTitle"));
                    }
                }
                finally
                {
                    this.IsGettingSubscription = false;
                }
            }
        }

        private void GoPremiumClosedCallback(IDialogResult dialogResult)
        {
            // Clearing the reference lets the next upgrade click open a fresh wizard instead of
            // bringing a closed one to the front.
            this.goPremiumWindow = null;
        }
    }
}

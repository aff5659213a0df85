/*
 * Drives the file menu's Home page. It holds the recent, shared-with-me and new-file view models.
 * On each activation it reloads the list for the selected tab and, at the same time, loads
 * templates if they are missing. Changing SelectedTab reloads the matching list, and a sign-in
 * event refreshes the shared list when that tab is showing. The constructor subscribes to
 * application-mode and sign-in events and Dispose removes those handlers, so the owner must
 * dispose the item to release them. Its commands sign in, open a file from the last used folder,
 * jump to the Open page's cloud place and open the loyalty promo link.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using MiraLor.EventArguments;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Wpf.Utils;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GalleTraPromo;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.Utils;
using OfficeSuite.TagManager.LoyaltyPromo;
using Prism.Commands;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class HomeFileMenuItem : FileMenuItem, IDisposable
    {
        #region Const

        private const string HomeTitleResourceKey = "miStartFileMenuHome";
        private const string HomeAutomationId = "HomeItem";
        private const string HomeIconResourceKey = "FileMenuHome";

        #endregion

        #region Fields

        private readonly IDialogsService dialogsService;
        private readonly IBrivoViaService brivoVia;
        private readonly IDispatcher dispatcher;
        private readonly IDirectoryFileOpener directoryFileOpener;
        private readonly FileDialogStore lastUsedDocumentStore;
        private readonly IFileMenu fileMenu;
        private readonly IApplicationMode applicationMode;
        private readonly MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics;

        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly LoyaltyPromoStateManager loyaltyPromoStateManager;
        private readonly LoyaltyPromoConfiguration loyaltyPromoConfig;
        private readonly string buildVersion;
        private readonly string appId;
        private readonly IDeviceIdService deviceIdService;
        private readonly ILogger logger;

        /// <summary>
        /// Index of the Home tab that SwitchTab understands: 0 is all recents, 1 is shared with me,
        /// 2 is favourites, and any other value loads nothing.
        /// </summary>
        private int selectedTab;
        /// <summary>
        /// Set by Dispose(bool) so that a second Dispose call does not try to remove the event
        /// handlers again.
        /// </summary>
        private bool disposed;

        public HomeFileMenuItem(RecentFilesViewModel recentFilesViewModel, IFileMenuHomeScreenNew newFileViewModel, Top10SharedWithMeFilesViewModel sharedWithMeFilesViewModel,
            IDialogsService dialogsService, IBrivoViaService brivoVia, IDispatcher dispatcher,
            IDirectoryFileOpener directoryFileOpener, FileDialogStore lastUsedDocumentStore,
            IFileMenu fileMenu, MiraLor.Utils.Analytics.IGA4Analytics ga4Analytics,
            IApplicationMode applicationMode,
            IOfficeSuiteUrlBuilder urlBuilder,
            ILoyaltyPromoConfigProvider loyaltyPromoConfigProvider,
            IUriOpener uriOpener,
            LoyaltyPromoStateManager loyaltyPromoStateManager,
            string appId,
            Func<MiraLor.BrivoVia.UserInfo> currentUserFactory,
            IDeviceIdService deviceIdService,
            QuareFen.Core.Contracts.Interfaces.ILogger logger)
            : base("Home", HomeAutomationId, HomeTitleResourceKey, HomeIconResourceKey)
        {
            // The factory is called once here, so CurrentUser keeps the user seen at construction
            // and is not updated by a later sign-in.
            CurrentUser = currentUserFactory();
            RecentFilesViewModel = recentFilesViewModel;
            FileMenuNewFileVM = newFileViewModel;
            SharedWithMeViewModel = sharedWithMeFilesViewModel;
            this.dialogsService = dialogsService;

            SignInCommand = new DelegateCommand(SignIn);
            OpenFileCommand = new DelegateCommand(OpenFile);
            OpenFileMenuOpenCommand = new DelegateCommand(OpenFileMenuOpen);

            this.dialogsService = dialogsService;
            this.dispatcher = dispatcher;
            this.directoryFileOpener = directoryFileOpener;
            this.brivoVia = brivoVia;
            this.lastUsedDocumentStore = lastUsedDocumentStore;
            this.fileMenu = fileMenu;
            this.ga4Analytics = ga4Analytics;
            this.applicationMode = applicationMode;
            this.urlBuilder = urlBuilder;
            this.loyaltyPromoStateManager = loyaltyPromoStateManager;

            // The promo configuration is read once, so DiscountPercentage and the promo link keep
            // these values for the item's lifetime, while HasLoyaltyPromo asks the state manager
            // on every read.
            this.loyaltyPromoConfig = loyaltyPromoConfigProvider.GetLoyaltyPromoConfig();
            this.OpenLoyaltyPromoCommand = new DelegateCommand(() => uriOpener.OpenSafe(loyaltyPromoConfig.PromoUrl));

            this.appId = appId;
            this.deviceIdService = deviceIdService;
            this.logger = logger;

            Version buildVersionTemp = ApplicationUtils.GetCurrentApplicationVersion();
            buildVersion = buildVersionTemp.Build.ToString();

            // While these handlers are attached, the mode and sign-in services hold a reference to
            // this item until Dispose detaches them.
            applicationMode.ModeChanged += ApplicationMode_ModeChanged;
            brivoVia.SignedIn += BrivoVia_SignedIn;
        }

        #endregion

        #region Properties

        public RecentFilesViewModel RecentFilesViewModel { get; }

        public Top10SharedWithMeFilesViewModel SharedWithMeViewModel { get; }

        public IFileMenuHomeScreenNew FileMenuNewFileVM { get; }

        public ICommand SignInCommand { get; }

        public ICommand OpenFileCommand { get; }

        public ICommand OpenFileMenuOpenCommand { get; }

        public ICommand OpenLoyaltyPromoCommand { get; }

        /// <summary>
        /// A new value starts the matching tab load without awaiting it, so the setter returns
        /// before the list has loaded. Setting the current value again does nothing, which means
        /// repeat loads of the same tab happen only through OnActivate.
        /// </summary>
        public int SelectedTab
        {
            get => selectedTab;
            set
            {
                if (selectedTab != value)
                {
                    selectedTab = value;
                    _ = SwitchTab(selectedTab);
                }
            }
        }

        public MiraLor.BrivoVia.UserInfo CurrentUser { get; }

        /// <summary>
        /// Comes from the configuration read in the constructor and does not change afterwards.
        /// </summary>
        public string DiscountPercentage => loyaltyPromoConfig.DiscountPercentage;

        /// <summary>
        /// Computed on each read; ApplicationMode_ModeChanged raises the change notification so
        /// bindings read it again.
        /// </summary>
        public bool HasLoyaltyPromo => loyaltyPromoStateManager.IsPromoAvailable();

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern. The handlers are detached only on the disposing path, and the
        /// disposed flag makes every later call return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                applicationMode.ModeChanged -= ApplicationMode_ModeChanged;
                brivoVia.SignedIn -= BrivoVia_SignedIn;
            }

            disposed = true;
        }

        #region Overrides

        /// <summary>
        /// This is async void, so callers cannot await it. It starts the tab load and, when
        /// templates are not yet loaded, the template load, and runs both together. IsHomeScreen is
        /// set only after both finish, and an exception from either one escapes at the await.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            List<Task> tasks = new List<Task>();

            // Uses the stored tab index, so reopening Home reloads the list the user last had
            // selected.
            Task tab = SwitchTab(SelectedTab);
            tasks.Add(tab);

            // The new-file view model may be null; in that case only the tab load runs and
            // IsHomeScreen is not touched.
            if (FileMenuNewFileVM != null && !FileMenuNewFileVM.TemplatesLoaded)
            {
                Task templatesTask = FileMenuNewFileVM.InitializeTemplatesAsync();
                tasks.Add(templatesTask);
            }

            await Task.WhenAll(tasks);

            if (FileMenuNewFileVM != null)
            {
                FileMenuNewFileVM.IsHomeScreen = true;
            }
        }

        /// <summary>
        /// Clears the Home-screen flag so the shared new-file view model no longer behaves as if it
        /// were on Home while another page shows it.
        /// </summary>
        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if (FileMenuNewFileVM != null)
            {
                FileMenuNewFileVM.IsHomeScreen = false;
            }
        }

        #endregion

        #region Private 

        /// <summary>
        /// Tabs 0 and 2 both reload the one RecentFilesViewModel and differ only in the filter
        /// applied first. For example, value 2 sets Favorites and then loads, while value 1 only
        /// refreshes the shared list and returns at once.
        /// </summary>
        private async Task SwitchTab(int selectedTab)
        {
            switch (selectedTab)
            {
                case 0:
                {
                    // The filter must be set before LoadAsync so that the load returns all recents
                    // rather than the list left by the previous filter.
                    RecentFilesViewModel.SetFilter(RecentsType.AllRecents);
                    await RecentFilesViewModel.LoadAsync();
                }
                    break;
                case 1:
                {
                    // Shared files need a signed-in user; when signed out the list is left as it
                    // is until BrivoVia_SignedIn refreshes it.
                    if (brivoVia.User.IsLogged)
                    {
                        SharedWithMeViewModel.Refresh();
                    }
                }
                    break;
                case 2:
                {
                    // Same view model as tab 0, narrowed to favourites before loading.
                    RecentFilesViewModel.SetFilter(RecentsType.Favorites);
                    await RecentFilesViewModel.LoadAsync();
                }
                    break;
            }
        }

        private void SignIn()
        {
            // The login dialog is given the Home icon resource key as its parameter.
            LoginDialogParameters parameters = new LoginDialogParameters(HomeIconResourceKey);
            dialogsService.ShowLoginDialog(parameters);
        }

        private void BrivoVia_SignedIn(object sender, UserInfoArgs e)
        {
            // The check runs inside the dispatched call, so it uses the page state at the moment
            // the queued call runs, not at the moment the event fired.
            dispatcher.InvokeAsync(() =>
            {
                // Refreshes only when Home is showing, the shared tab is selected and the user is
                // signed in; otherwise the list is refreshed the next time that tab is loaded.
                if (IsActivated && selectedTab == 1 && brivoVia.User.IsLogged)
                {
                    SharedWithMeViewModel.Refresh();
                }
            });
        }

        /// <summary>
        /// This is async void, so this catch is the only place where a failure to open can be
        /// handled. The error is logged and nothing else changes.
        /// </summary>
        private async void OpenFile()
        {
            try
            {
                await directoryFileOpener.OpenFileFromDirectory(lastUsedDocumentStore.LastUsedFilePath);
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to open file from directory.", ex);
            }
        }

        private void OpenFileMenuOpen()
        {
            // Moves the file menu to the Open page with the cloud place preselected;
            // OpenFileMenuItem.PreviewActivate reads these parameters and selects that place.
            fileMenu.ActivateFileMenu("Open", new SubMenuItemParameters(OpenSubType.MyCloud));
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            // Only the promo flag is announced, because HasLoyaltyPromo is computed fresh on every
            // read.
            RaisePropertyChanged(nameof(HasLoyaltyPromo));
        }

        #endregion
    }
}

/*
 * Backs the file menu's Open page. Its view model is built lazily from the injected services plus
 * three services resolved from the service locator. The constructor queues a first read of that
 * property at application-idle priority, so the view model is usually ready before the page first
 * opens, while any earlier read builds it on the spot. SubMenuItemParameters passed to
 * PreviewActivate preselect a place, as the Home page does for its cloud place. Activation then
 * records the page view, asks the main window to load its recent files and refreshes the selected
 * place.
 */
using System;
using QuareFen.BrivoVia;
using QuareFen.Presentation.RecentFiles;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils.Analytics;
using MiraLor.AppMode;
using OfficeSuite.Settings;
using Prism.Events;
using CommonServiceLocator;



namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class OpenFileMenuItem:FileMenuItem
    {
        #region Fields

        private readonly IFileMenu fileMenu;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly RecentFilesViewModel recentFilesViewModel;
        private readonly ILocalFileOpener localFileOpener;
        private readonly string fileFilter;
        private readonly ITelreZoIntegration telreZoIntegration;
        private readonly ITelreZoLocations telreZoLocations;
        private readonly IBrivoViaService brivoViaService;
        private readonly IFunctionalitySupport functionalitySupport;
        private readonly IEventAggregator eventAggregator;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
        private FileMenuOpenViewModel fileMenuOpenViewModel;

        #endregion

        #region Const

        private const string OpenTitleResourceKey = "miStartFileMenuOpen";
        private const string OpenAutomationId = "OpenItem";
        private const string OpenIconResourceKey = "FileMenuOpen";

        #endregion

        public OpenFileMenuItem(IFileMenu fileMenu, IRecoveryFilesManager recoveryFilesManager, IOfficeSuiteUrlBuilder urlBuilder, RecentFilesViewModel recentFilesViewModel, ILocalFileOpener localFileOpener, string fileFilter, ITelreZoIntegration telreZoIntegration, ITelreZoLocations telreZoLocations, IBrivoViaService brivoViaService, IFunctionalitySupport functionalitySupport, IEventAggregator eventAggregator, MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker, string openIconResourceKey = OpenIconResourceKey) :
            base("Open", OpenAutomationId, OpenTitleResourceKey, openIconResourceKey)
        {
            this.fileMenu = fileMenu;
            this.recoveryFilesManager = recoveryFilesManager;
            this.urlBuilder = urlBuilder;
            this.recentFilesViewModel = recentFilesViewModel;
            this.localFileOpener = localFileOpener;
            this.fileFilter = fileFilter;
            this.telreZoIntegration = telreZoIntegration;
            this.telreZoLocations = telreZoLocations;
            this.brivoViaService = brivoViaService;
            this.functionalitySupport = functionalitySupport;
            this.eventAggregator = eventAggregator;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;

            // Pre-initialize FileMenuOpenViewModel after constructor to avoid timing issues
            System.Windows.Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                // Reading the property is enough to run the lazy getter, which builds and caches
                // the view model.
                _ = FileMenuOpenViewModel;
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Builds the view model on the first read and returns the same instance on every later
        /// read.
        /// </summary>
        public FileMenuOpenViewModel FileMenuOpenViewModel
        {
            get
            {
                if (fileMenuOpenViewModel == null)
                {
                    // These services are resolved only when the view model is first built, so they
                    // must be registered in the service locator by then.
                    var sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
                    var directoryFileOpener = ServiceLocator.Current.GetInstance<IDirectoryFileOpener>();
                    var logger = ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>();
                    // The last used document store is taken from the application at build time and
                    // passed into the view model.
                    fileMenuOpenViewModel = new FileMenuOpenViewModel(fileMenu, recentFilesViewModel, urlBuilder, EldaNix.Current.LastUsedDocumentStore,
                        recoveryFilesManager, localFileOpener,
                        directoryFileOpener, sharedSettingsRepository, fileFilter, telreZoIntegration, telreZoLocations, brivoViaService, functionalitySupport, eventAggregator, logger);
                }

                return fileMenuOpenViewModel;
            }
        }

        /// <summary>
        /// Runs before activation, so a place chosen by the caller is already selected when
        /// OnActivate refreshes it; other parameter types only reach the base.
        /// </summary>
        public override void PreviewActivate(IFileMenuItemParameters parameters)
        {
            base.PreviewActivate(parameters);

            if (parameters is SubMenuItemParameters subMenuItemParameters)
            {
                FileMenuOpenViewModel.SelectOption(subMenuItemParameters.SelectedOption);
            }
        }

        protected override void OnActivate()
        {
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Open", "Open");
            // The window's recent files (the list that the page's Recent place shows) load as the page shows.
            (EldaNix.Current.MainWindow?.DataContext as MiraLor.ViewModels.OfficeWindowViewModel)?.LoadRecentFilesCommand.Execute(null);
            // If the main window's data context is not an OfficeWindowViewModel, the recent-files
            // load above is skipped without error. The selected place, possibly just set by
            // PreviewActivate, is refreshed in either case.
            FileMenuOpenViewModel.RefreshSelectedOption();
        }
    }
}

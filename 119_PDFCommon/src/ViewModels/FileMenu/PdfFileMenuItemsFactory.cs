/*
 * Builds the PDF app's file menu as a dictionary from item key to a factory function, so each item
 * is created only when its function is called. Get resolves shared services from the service
 * locator and works out the update and notification flags before building the dictionary. The
 * functions capture these values along with the constructor's dependencies. Subclasses supply
 * Arrange and may override Get or CreateInfoFileMenuItem; PdfInfoFileMenuItem is the default Info
 * item.
 */
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Controls.FileMenuWindow.Share.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using MiraLor.TagManager.Providers.AIAssistant;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Windows;
using QuareFen.Platform;
using MiraLor.AppMode;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.ViewModels;
using OfficeSuite;
using OfficeSuite.Settings;
using Prism.Events;
using System;
using System.Collections.Generic;
using ServiceLocator = CommonServiceLocator.ServiceLocator;

namespace PDFCommon.ViewModels.FileMenu
{
    public abstract class PdfFileMenuItemsFactory : IFileMenuItemsFactory
    {
        /// <summary>
        /// Dependencies handed on to the menu items; they are held for the factory's lifetime and
        /// read each time an item function runs.
        /// </summary>
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly BrivoVia brivoVia;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly ISaveExtensionKey saveExtensionKey;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ProfileImages profileImages;
        protected readonly IEventAggregator messenger;
        /// <summary>
        /// The About function returns this object as-is, so every call yields this one instance,
        /// unlike the other items, which are new each time.
        /// </summary>
        protected readonly FileMenuAboutViewModel aboutViewModel;

        public abstract List<string> Arrange();

        public PdfFileMenuItemsFactory(FileMenuAboutViewModel aboutViewModel,
                                               IOfficeSuiteUrlBuilder urlBuilder,
                                               IEventAggregator messenger,
                                               BrivoVia brivoVia,
                                               IRecoveryFilesManager recoveryFilesManager,
                                               ISaveExtensionKey saveExtensionKey,
                                               IGA4Analytics ga4Analytics,
                                               ProfileImages profileImages)
        {
            this.aboutViewModel = aboutViewModel;
            this.urlBuilder = urlBuilder;
            this.messenger = messenger;
            this.brivoVia = brivoVia;
            this.recoveryFilesManager = recoveryFilesManager;
            this.saveExtensionKey = saveExtensionKey;
            this.ga4Analytics = ga4Analytics;
            this.profileImages = profileImages;
        }

        /// <summary>
        /// Every call resolves the three services anew and returns a new dictionary. Its functions
        /// build a new item on each call, except About.
        /// </summary>
        public virtual Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu)
        {
            var sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            var navigationAnalyticsTracker = ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>();
            var applicationMode = ServiceLocator.Current.GetInstance<IApplicationModeViewModel>();

            // Deferred, so the save-as view model and its read of the last-used document store
            // happen only when saveAsFactory is invoked.
            Func<FileMenuSaveAsViewModel> saveAsFactory = () => new FileMenuSaveAsViewModel
                (fileMenu,
                    urlBuilder,
                    EldaNix.Current.LastUsedDocumentStore,
                    saveExtensionKey,
                    recoveryFilesManager,
                    ga4Analytics,
                    sharedSettingsRepository);

            DeploymentType deploymentType = DeploymentTypeDetector.DeploymentType;
            bool noUpdatesIsRegSet;
            new QuarefenRegistries().TryReadNoUpdates(out noUpdatesIsRegSet);

            // Update options need a desktop deployment and no no-updates registry flag. Desktop
            // with the flag set gives false, desktop without it gives true, and any other
            // deployment gives false.
            bool enableUpdateOptions = deploymentType.IsDesktop() && !noUpdatesIsRegSet;
            // Notifications depend only on the deployment type, not on the registry flag.
            bool enableReceiveNotificationsOption = deploymentType.IsDesktop();

            // The recent files list closes this menu when a file is opened from it, as the editor's factory sets it.
            EldaNix.Current.RecentFilesViewModel.FileMenu = fileMenu;
            return new Dictionary<string, Func<IFileMenuItem>>()
            {
                { "Info", () => CreateInfoFileMenuItem(fileMenu, messenger) },
                { "Open", () => new OpenFileMenuItem(fileMenu, recoveryFilesManager, urlBuilder, EldaNix.Current.RecentFilesViewModel,
                    new LocalFileOpener(messenger), (EldaNix.Current.MainWindow.DataContext as OfficeWindowViewModel)?.FileOpenExtensions(),
                    ServiceLocator.Current.GetInstance<ITelreZoIntegration>(), ServiceLocator.Current.GetInstance<ITelreZoLocations>(),
                    brivoVia, ServiceLocator.Current.GetInstance<IFunctionalitySupport>(), messenger, navigationAnalyticsTracker) },
                { "Save", () => new SaveFileMenuItem(fileMenu, navigationAnalyticsTracker) },
                { "SaveAs", () => new SaveAsFileMenuItem(saveAsFactory, navigationAnalyticsTracker) },
                { "Print", () => new PrintFileMenuItem(fileMenu, applicationMode, navigationAnalyticsTracker, () => new PdfPrintViewModel(applicationMode)) },
                { "Share", () => new FileShareViewModel(applicationMode, navigationAnalyticsTracker) },
                { "ExportToPDF", () => new ExportToPdfFileMenuItem(fileMenu) },
                { "Account", () => new AccountFileMenuItem(BrivoVia.Instance,
                                                           BrivoVia.Instance.ApplicationMode,
                                                           ServiceLocator.Current.GetInstance<IAppInfo>(),
                                                           ServiceLocator.Current.GetInstance<IDialogsService>(),
                                                           ServiceLocator.Current.GetInstance<IUpdateChannelStore>(),
                                                           ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>(),
                                                           ServiceLocator.Current.GetInstance<IAIAssistantConfigProvider>())
                },
                { "Settings", () => new FileMenuSettingsItem(() => new FileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption), navigationAnalyticsTracker) },
                { "ContactSupport", () => new ContactSupportFileMenuItem() },
                { "About", () => aboutViewModel },
                { "Close", () => new CloseFileMenuItem(fileMenu) },
                { "Compress", () => new PDFCommon.FileMenu.CompressFileMenuItem(fileMenu)}
            };
        }

        /// <summary>
        /// The default Info item is built from the factory's own dependencies plus the messenger
        /// argument; override this to substitute a different InfoFileMenuItem.
        /// </summary>
        protected virtual InfoFileMenuItem CreateInfoFileMenuItem(IFileMenu fileMenu, IEventAggregator messenger)
        {
            return new PdfInfoFileMenuItem(fileMenu, brivoVia, urlBuilder, messenger, this.recoveryFilesManager,
                this.profileImages);
        }
    }

    /// <summary>
    /// Info item for PDF documents. It resolves the application mode, navigation tracker and dialog
    /// service from the locator, and passes the rest to the base in the base's order, with
    /// recoveryFilesManager ahead of urlBuilder.
    /// </summary>
    public class PdfInfoFileMenuItem : InfoFileMenuItem
    {
        public PdfInfoFileMenuItem(IFileMenu fileMenu, BrivoVia brivoVia, IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger, IRecoveryFilesManager recoveryFilesManager, ProfileImages profileImageCache)
            : base(fileMenu, brivoVia, recoveryFilesManager, urlBuilder, messenger, profileImageCache,
                ServiceLocator.Current.GetInstance<IApplicationModeViewModel>(), ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>(),
                ServiceLocator.Current.GetInstance<IDialogsService>())
        {
        }

        /// <summary>
        /// Passes false to the drive-info loader in place of the base's default: a shared link's
        /// details load only for a signed-in user.
        /// </summary>
        protected override System.Threading.Tasks.Task LoadSharedInfo(MiraLor.OfficeDocumentViewModel documentVm)
        {
            return InfoViewModel.LoadDriveFileInfo(documentVm, false);
        }
    }
}

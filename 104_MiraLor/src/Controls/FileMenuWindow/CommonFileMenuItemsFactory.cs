/*
 * Builds the entries of the application's file menu. Arrange gives the display order as a list of
 * FileMenuItemId strings. Get returns a dictionary that maps those ids to delegates, each of which
 * creates the matching item, so no item is built until its delegate is called. The two short
 * constructors fill in defaults and forward to the full one, which stores the services; Get then
 * wires them, together with the IFileMenu it receives, into each item. Several services are pulled
 * from the global service locator at construction, in Get, or inside the delegates, so each must
 * be registered by the time that code runs. Subclasses can override Arrange, Get and
 * CreateInfoFileMenuItem to reorder or replace items.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Modules;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.Platform;
using QuareFen.Presentation.RecentFiles;
using QuareFen.Windows;
using QuareFen.Windows.Packages;
using MiraLor.AppMode;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Controls.Dialogs.GalleTraPromo;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.Controls.FileMenuWindow.FileNew;
using MiraLor.FileOpening;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.Controls.FileMenuWindow.SaveAs;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Share.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using PDFEditorApp.FileMenu;
using HomeFileMenuItem = MiraLor.Controls.FileMenuWindow.ViewModels.HomeFileMenuItem;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.OfficeSuiteUrl;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage;
using MiraLor.Services;
using MiraLor.TagManager.Providers.LoyaltyPromo;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Products;
using MiraLor.ViewModels;
using Prism.Events;
using QuareFen.Constants.AppInfo;
using Label = System.Windows.Controls.Label;
using ProductIdentifier = MiraLor.Utils.Products.ProductIdentifier;
using OfficeSuite.Settings;

namespace MiraLor.Controls.FileMenuWindow
{
    public class CommonFileMenuItemsFactory : IFileMenuItemsFactory
    {
        protected readonly IEventAggregator messenger;
        protected readonly IOfficeSuiteUrlBuilder urlBuilder;
        protected readonly IRecoveryFilesManager recoveryFilesManager;
        protected readonly ProfileImages profileImages;
        protected readonly ITelreZoIntegration telreZoIntegration;
        protected readonly ITelreZoLocations telreZoLocations;
        private readonly IBrivoViaService brivoViaService;
        private readonly ISupportedExtensions openFilesFilter;
        private readonly IApplicationModeViewModel applicationMode;
        private readonly IApplicationMode applicationModeService;
        private readonly FileMenuAboutViewModel aboutViewModel;
        private readonly ISaveExtension saveExtensionKey;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly IDispatcher dispatcher;
        private readonly DeploymentType deploymentType;
        /// <summary>
        /// Computed once in the constructor from the main window's view model. It stays null when
        /// that DataContext is not an OfficeWindowViewModel, and the null is passed on unchanged to
        /// OpenFileMenuItem.
        /// </summary>
        private readonly string fileFilter;
        /// <summary>
        /// Built by the full constructor, and it is the only place that keeps paidTemplates,
        /// templatesLoader and resourcePackagesService, since no field holds them. Each call
        /// produces a new FileMenuNewFileViewModel for the given menu.
        /// </summary>
        private readonly Func<IFileMenu, FileMenuNewFileViewModel> newFileViewModelFactory;
        private readonly IExternalFileMenuTemplateProvider externalTemplateProvider;
        private readonly IFunctionalitySupport functionalitySupport;
        private readonly ILogger logger;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;

        /// <summary>
        /// Overwritten on every Get call, so it always holds the menu from the most recent call.
        /// </summary>
        private IFileMenu fileMenu;

        /// <summary>
        /// Forwards with a null external template provider. It fixes the save extension to a new
        /// CommonSaveExtension and resolves the analytics service as the concrete
        /// MSGA4AnalyticsImpl from the service locator, so that type must be registered before this
        /// factory is created.
        /// </summary>
        public CommonFileMenuItemsFactory(
            FileMenuAboutViewModel aboutViewModel,
            IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger,
            IRecoveryFilesManager recoveryFilesManager,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            IPaidTemplates paidTemplates,
            ProfileImages profileImages,
            ISharedSettingsRepository sharedSettingsRepository,
            DeploymentType deploymentType,
            IDispatcher dispatcher,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations,
            IBrivoViaService brivoViaService,
            ITemplatesLoader templatesLoader,
            IResourcePackagesService resourcePackagesService,
            ISupportedExtensions openFilesFilter,
            IFunctionalitySupport functionalitySupport,
            INavigationAnalyticsTracker navigationAnalyticsTracker,
            ILogger logger) : this(
            aboutViewModel,
            new CommonSaveExtension(),
            urlBuilder,
            messenger,
            recoveryFilesManager,
            applicationMode,
            applicationModeService,
            paidTemplates,
            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.MSGA4AnalyticsImpl>(),
            profileImages,
            sharedSettingsRepository,
            deploymentType,
            dispatcher,
            telreZoIntegration,
            telreZoLocations,
            brivoViaService,
            templatesLoader,
            null,
            resourcePackagesService,
            openFilesFilter,
            functionalitySupport,
            navigationAnalyticsTracker,
            logger)
        {
        }

        /// <summary>
        /// Same as the constructor above, except that the caller's external template provider is
        /// forwarded instead of null.
        /// </summary>
        public CommonFileMenuItemsFactory(
            FileMenuAboutViewModel aboutViewModel,
            IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger,
            IRecoveryFilesManager recoveryFilesManager,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            IPaidTemplates paidTemplates,
            ProfileImages profileImages,
            ISharedSettingsRepository sharedSettingsRepository,
            DeploymentType deploymentType,
            IDispatcher dispatcher,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations,
            IBrivoViaService brivoViaService,
            ITemplatesLoader templatesLoader,
            IExternalFileMenuTemplateProvider externalTemplateProvider,
            IResourcePackagesService resourcePackagesService,
            ISupportedExtensions openFilesFilter,
            IFunctionalitySupport functionalitySupport,
            INavigationAnalyticsTracker navigationAnalyticsTracker,
            ILogger logger) : this(
            aboutViewModel,
            new CommonSaveExtension(),
            urlBuilder,
            messenger,
            recoveryFilesManager,
            applicationMode,
            applicationModeService,
            paidTemplates,
            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<MiraLor.Utils.Analytics.MSGA4AnalyticsImpl>(),
            profileImages,
            sharedSettingsRepository,
            deploymentType,
            dispatcher,
            telreZoIntegration,
            telreZoLocations,
            brivoViaService,
            templatesLoader,
            externalTemplateProvider,
            resourcePackagesService,
            openFilesFilter,
            functionalitySupport,
            navigationAnalyticsTracker,
            logger)
        {
        }

        /// <summary>
        /// Full constructor that the other two chain to. Only this one lets the caller choose the
        /// save extension and the analytics implementation.
        /// </summary>
        public CommonFileMenuItemsFactory(
            FileMenuAboutViewModel aboutViewModel,
            ISaveExtension saveExtensionKey,
            IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger,
            IRecoveryFilesManager recoveryFilesManager,
            IApplicationModeViewModel applicationMode,
            IApplicationMode applicationModeService,
            IPaidTemplates paidTemplates,
            IGA4Analytics ga4Analytics,
            ProfileImages profileImages,
            ISharedSettingsRepository sharedSettingsRepository,
            DeploymentType deploymentType,
            IDispatcher dispatcher,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations,
            IBrivoViaService brivoViaService,
            ITemplatesLoader templatesLoader,
            IExternalFileMenuTemplateProvider externalTemplateProvider,
            IResourcePackagesService resourcePackagesService,
            ISupportedExtensions openFilesFilter,
            IFunctionalitySupport functionalitySupport,
            INavigationAnalyticsTracker navigationAnalyticsTracker,
            ILogger logger)
        {
            this.aboutViewModel = aboutViewModel;
            this.saveExtensionKey = saveExtensionKey;
            this.urlBuilder = urlBuilder;
            this.messenger = messenger;
            this.ga4Analytics = ga4Analytics;
            this.profileImages = profileImages;
            this.recoveryFilesManager = recoveryFilesManager;
            this.sharedSettingsRepository = sharedSettingsRepository;
            this.deploymentType = deploymentType;
            this.dispatcher = dispatcher;
            this.telreZoIntegration = telreZoIntegration;
            this.telreZoLocations = telreZoLocations;
            this.brivoViaService = brivoViaService;
            this.openFilesFilter = openFilesFilter;
            this.externalTemplateProvider = externalTemplateProvider;
            this.functionalitySupport = functionalitySupport;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
            this.applicationMode = applicationMode;
            this.applicationModeService = applicationModeService;
            this.logger = logger;

            // Reads Application.Current.MainWindow.DataContext during construction. The main
            // window must therefore already be set, or the dereference throws
            // NullReferenceException.
            fileFilter = GetFileOpenExtensions();

            // The service-locator lookups inside this lambda run on every invocation, not at
            // construction. Those services only need to be registered by the time Get calls the
            // lambda.
            newFileViewModelFactory = (IFileMenu fileMenu) =>
            {
                return new FileMenuNewFileViewModel(
                    fileMenu,
                    applicationModeService,
                    paidTemplates,
                    global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ITrialAvailability>(),
                    global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IUpgrader>(),
                    global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IDialogsService>(),
                    global::CommonServiceLocator.ServiceLocator.Current.GetInstance<GetTemplatesPrices>(),
                    global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IGA4Analytics>(),
                    templatesLoader,
                    this.externalTemplateProvider,
                    resourcePackagesService,
                    this.logger
                    );
            };
        }

        /// <summary>
        /// The order of file menu items
        /// </summary>
        public virtual List<string> Arrange()
        {
            // Each of these 16 ids has a creator in the dictionary returned by Get. An id added
            // here needs a matching entry there, and the two lists must be kept in step.
            return new List<string>
            {
                FileMenuItemId.Home,
                FileMenuItemId.New,
                FileMenuItemId.Open,
                FileMenuItemId.Separator,
                FileMenuItemId.Info,
                FileMenuItemId.Save,
                FileMenuItemId.Sync,
                FileMenuItemId.SaveAs,
                FileMenuItemId.Print,
                FileMenuItemId.Share,
                FileMenuItemId.ExportToPDF,
                FileMenuItemId.Close,
                FileMenuItemId.Account,
                FileMenuItemId.Settings,
                FileMenuItemId.ContactSupport,
                FileMenuItemId.About
            };
        }

        /// <summary>
        /// Returns a dictionary of item creators
        /// The key is the id of the menu item to be created
        /// The value is a delegate that creates the menu item
        /// </summary>
        /// <returns>Dictionary of delegates with key item id</returns>
        public virtual Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu)
        {
            this.fileMenu = fileMenu;

            // Kept as a delegate and handed to SaveAsFileMenuItem, so the IRecentFoldersStorage
            // lookup and the FileMenuSaveAsViewModel construction happen only when that item
            // invokes it. Every invocation builds a fresh view model.
            var saveAsFactory = () =>
            {
                var recentFoldersStorage = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IRecentFoldersStorage>();
                return new FileMenuSaveAsViewModel(
                    fileMenu,
                    this.urlBuilder,
                    EldaNix.Current.LastUsedDocumentStore,
                    this.saveExtensionKey,
                    this.recoveryFilesManager,
                    this.ga4Analytics,
                    this.sharedSettingsRepository,
                    this.telreZoIntegration,
                    this.telreZoLocations,
                    this.brivoViaService,
                    recentFoldersStorage,
                    this.functionalitySupport,
                    this.messenger);
            };

            new QuarefenRegistries().TryReadNoUpdates(out bool noUpdates);
            bool enableCheckForUpdatesOption = deploymentType.IsDesktop() && !noUpdates;
            // For example, a desktop deployment where ProductIdentifier.IsPdfEditor is false gives
            // true. The same deployment with IsPdfEditor true gives false. A deployment that is
            // neither desktop nor sideloading gives false whatever the product. The value is
            // captured here and later fed to the Settings view model factory.
            bool enableReceiveNotificationsOption =
                (deploymentType.IsDesktop() || deploymentType.IsSideLoading()) &&
                !ProductIdentifier.IsPdfEditor;

            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<GetTemplatesPrices>();

            // Created once per Get call and captured by both the Home and New creators. Both items
            // therefore share this one instance and its state, rather than each getting its own.
            FileMenuNewFileViewModel newFileViewModel = newFileViewModelFactory(fileMenu);
            // Resolved once per Get call and shared by the Home, Info and Account creators,
            // together with the shared-with-me view model.
            IDialogsService dialogService = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IDialogsService>();

            // The collection initializer calls Add for each entry, so repeating a key would throw
            // ArgumentException as soon as Get runs. Every delegate builds a new item when called,
            // except About, which always returns the same aboutViewModel.
            return new Dictionary<string, Func<IFileMenuItem>>
            {
                // home
                {
                    FileMenuItemId.Home, () =>
                    {
                        // All of these locator lookups run again each time the Home delegate is
                        // invoked, not once per Get call.
                        var directoryFileOpener = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IDirectoryFileOpener>();
                        var recentFilesViewModel = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<RecentFilesViewModel>();
                        // The application's one list closes the menu that shows it when a file is opened from it.
                        recentFilesViewModel.FileMenu = fileMenu;
                        // Builds the shared-with-me list through the helper below, which binds its
                        // file opener to this fileMenu.
                        Top10SharedWithMeFilesViewModel sharedWithMeFilesViewModel = CreateSharedWithMeViewModel(fileMenu, dialogService, brivoViaService);
                        var loyaltyPromoConfigurationProvider = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ILoyaltyPromoConfigProvider>();
                        var uriOpener = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IUriOpener>();
                        var loyaltyPromoStateManager = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<LoyaltyPromoStateManager>();
                        // The AppId of BrivoViaAppInfo is passed into HomeFileMenuItem's
                        // appSecret parameter.
                        var appSecret = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<BrivoViaAppInfo>().AppId;
                        var deviceIdService = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IDeviceIdService>();
                        var logger = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>();
                        return new HomeFileMenuItem(
                            recentFilesViewModel,
                            newFileViewModel,
                            sharedWithMeFilesViewModel,
                            dialogService,
                            brivoViaService,
                            dispatcher,
                            directoryFileOpener,
                            EldaNix.Current.LastUsedDocumentStore,
                            fileMenu,
                            ga4Analytics,
                            applicationModeService,
                            this.urlBuilder,
                            loyaltyPromoConfigurationProvider,
                            uriOpener,
                            loyaltyPromoStateManager,
                            appSecret,
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<UserInfo>>(),
                            deviceIdService,
                            logger);
                    }
                },
                // new file
                {
                    FileMenuItemId.New, () =>
                    {
                        return new NewFileMenuItem(newFileViewModel, navigationAnalyticsTracker, "FileMenuNew");
                    }
                },
                // open
                {
                    FileMenuItemId.Open, () =>
                    {
                        // A new LocalFileOpener is created on every invocation. Like Home, this
                        // points the application's RecentFilesViewModel at this menu, so the item
                        // created most recently decides which menu that list refers to.
                        var localFileOpener = new LocalFileOpener(this.messenger);
                        var recentFilesViewModel = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<RecentFilesViewModel>();
                        recentFilesViewModel.FileMenu = fileMenu;
                        return new OpenFileMenuItem(
                            fileMenu,
                            this.recoveryFilesManager,
                            urlBuilder,
                            recentFilesViewModel,
                            localFileOpener,
                            fileFilter,
                            telreZoIntegration,
                            telreZoLocations,
                            brivoViaService,
                            functionalitySupport,
                            messenger,
                            navigationAnalyticsTracker,
                            "FileMenuOpen");
                    }
                },
                // separator
                {
                    FileMenuItemId.Separator, () =>
                    {
                        return new SeparatorFileMenuItem();
                    }
                },
                // Info
                {
                    FileMenuItemId.Info, () =>
                    {
                        // Goes through the virtual CreateInfoFileMenuItem, so a subclass override
                        // also changes what this entry produces.
                        return CreateInfoFileMenuItem(fileMenu, messenger, applicationMode, dialogService);
                    }
                },
                // save
                {
                    FileMenuItemId.Save, () =>
                    {
                        return new SaveFileMenuItem(fileMenu, navigationAnalyticsTracker);
                    }
                },

                // Sync
                {
                    FileMenuItemId.Sync, () =>
                    {
                        return new SyncFileMenuItem(fileMenu);
                    }
                },
                 // save as
                {
                    FileMenuItemId.SaveAs, () =>
                    {
                        // Receives the saveAsFactory delegate rather than a view model, so the
                        // Save As view model is created only when the item asks for it.
                        return new SaveAsFileMenuItem(saveAsFactory, navigationAnalyticsTracker);
                    }
                },
                // print
                {
                    FileMenuItemId.Print, () =>
                    {
                        // A Func<FileMenuPrintViewModel> is resolved from the locator and passed
                        // in, leaving it to the print item to create its view model through that
                        // Func.
                        return new PrintFileMenuItem(fileMenu, applicationMode, navigationAnalyticsTracker, global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<FileMenuPrintViewModel>>());
                    }
                },
                // share
                {
                    FileMenuItemId.Share, () =>
                    {
                        return new FileShareViewModel(applicationMode, navigationAnalyticsTracker);
                    }
                },
                // export to PDF
                {
                    FileMenuItemId.ExportToPDF, () =>
                    {
                        ExportToPdfFileMenuItem exportToPdfFileMenuItem = new ExportToPdfFileMenuItem(fileMenu, applicationMode, this.functionalitySupport, this.navigationAnalyticsTracker);
                        return exportToPdfFileMenuItem;
                    }
                },
                // Account
                {
                    FileMenuItemId.Account, () =>
                    {
                        return new AccountFileMenuItem(
                            new AccountFileMenuItemLabels(),
                            brivoViaService,
                            applicationMode,
                            applicationModeService,
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<BrivoViaAppInfo>(),
                            dialogService,
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<AutoUpdate.IUpdateChannelStore>(),
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<Account.ViewModels.IBetaChannelViewModel>>(),
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Partners.IPartnerProvider>(),
                            global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<UserInfo>>(),
                            functionalitySupport,
                            navigationAnalyticsTracker);
                    }
                },
                // settings
                {
                    FileMenuItemId.Settings, () =>
                    {
                        // The inner delegate resolves a Func<bool, FileMenuSettingsViewModel> and
                        // calls it with enableReceiveNotificationsOption. That flag was computed
                        // when Get ran, not when the settings view is created. The tracker here
                        // comes from the locator instead of the navigationAnalyticsTracker field.
                        return new Settings.ViewModels.FileMenuSettingsItem(() =>
                        {
                            return global::CommonServiceLocator.ServiceLocator.Current
                                .GetInstance<Func<bool, Settings.ViewModels.FileMenuSettingsViewModel>>()(
                                                                enableReceiveNotificationsOption);
                        },
                        global::CommonServiceLocator.ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>(),
                        "SettingsItem",
                        "miStartFileMenuSettings");
                    }
                },
                // contact support
                {
                    FileMenuItemId.ContactSupport, () =>
                    {
                        return new HelpFileMenuItem();
                    }
                },
                // about
                {
                    FileMenuItemId.About, () =>
                    {
                        // Returns the single instance passed to the constructor. Every call, and
                        // every menu built by this factory, gets the same object.
                        return aboutViewModel;
                    }
                },
                 // close
                {
                    FileMenuItemId.Close, () =>
                    {
                        return new CloseFileMenuItem(fileMenu, "miFileMenuClose");
                    }
                }
            };
        }

        /// <summary>
        /// Overridable hook for the Info entry. The explicit parameters are used as given, while
        /// the Brivo Via service, recovery manager, URL builder, profile images and analytics
        /// tracker come from this factory's fields.
        /// </summary>
        protected virtual InfoFileMenuItem CreateInfoFileMenuItem(
            IFileMenu fileMenu,
            IEventAggregator messenger,
            IApplicationModeViewModel applicationMode,
            IDialogsService dialogsService)
        {
            return new InfoFileMenuItem(
                fileMenu,
                brivoViaService,
                recoveryFilesManager,
                urlBuilder,
                messenger,
                profileImages,
                applicationMode,
                navigationAnalyticsTracker,
                dialogsService);
        }

        /// <summary>
        /// Returns null when the main window's DataContext is not an OfficeWindowViewModel.
        /// Otherwise it returns whatever FileOpenExtensions produces, which Get hands to the Open
        /// item.
        /// </summary>
        private string GetFileOpenExtensions()
        {
            string retVal = null;
            var ovm = System.Windows.Application.Current.MainWindow.DataContext as OfficeWindowViewModel;
            if (ovm != null)
                retVal = ovm.FileOpenExtensions();

            return retVal;
        }

        private Top10SharedWithMeFilesViewModel CreateSharedWithMeViewModel(IFileMenu fileMenu, IDialogsService dialogService, IBrivoViaService brivoVia)
        {
            // Resolves a factory delegate from the locator and calls it immediately with fileMenu,
            // so the opener is bound to this particular menu.
            ISharedFileOpener sharedFileOpener = global::CommonServiceLocator.ServiceLocator.Current.GetInstance<Func<IFileMenu, ISharedFileOpener>>()(fileMenu);
            return new Top10SharedWithMeFilesViewModel(brivoVia, openFilesFilter, dialogService, sharedFileOpener);
        }
    }
}

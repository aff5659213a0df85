/*
 * Builds the PDF app's file menu items. Get records the menu, resolves shared services and
 * deployment flags once, and returns a map from item key to a factory lambda, so each item is
 * built only when its lambda runs. Open, Home and the shared-with-me view all receive the
 * fileFilter that the constructor reads from the main window's view model. Open and Home route
 * directory picks through OpenFileFromDirectory, which relies on the fileMenu stored by the latest
 * Get call. Subclasses supply Arrange and may override Get or the Info item.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using CommonServiceLocator;

using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Share.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.DialogServices;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.TagManager.Providers;
using MiraLor.ViewModels;
using MiraLor.OfficeSuiteUrl;
using MiraLor.AutoUpdate;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.Services;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows;
using OfficeSuite.Settings;
using Prism.Events;

using PDFCommon.FileMenu;
using PDFCommon.ViewModels.FileMenu.Settings;

namespace PDFCommon.ViewModels.FileMenu
{
    public abstract class PdfFileMenuItemsFactory : IFileMenuItemsFactory
    {
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly MiraLor.BrivoVia.BrivoVia brivoVia;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly ISaveExtensionKey saveExtensionKey;
        private readonly IGA4Analytics ga4Analytics;
        private readonly ProfileImages profileImages;
        private readonly IDispatcher dispatcher;

        protected readonly ITelreZoIntegration telreZoIntegration;
        protected readonly IEventAggregator messenger;
        protected readonly FileMenuAboutViewModel aboutViewModel;
        protected readonly string fileFilter;

        /// <summary>
        /// Set by Get and read by OpenFileFromDirectory; stays null until Get has run, in which
        /// case no menu is closed.
        /// </summary>
        private IFileMenu fileMenu;

        private readonly Func<IFileMenu, RecentFilesViewModel> recentFilesViewModelFactory;

        public PdfFileMenuItemsFactory(FileMenuAboutViewModel aboutViewModel, IOfficeSuiteUrlBuilder urlBuilder,
                IEventAggregator messenger, MiraLor.BrivoVia.BrivoVia brivoVia,
                IRecoveryFilesManager recoveryFilesManager, ISaveExtensionKey saveExtensionKey, IGA4Analytics ga4Analytics,
                ProfileImages profileImages, IDispatcher dispatcher, ITelreZoIntegration telreZoIntegration)
        {
            this.aboutViewModel = aboutViewModel;
            this.urlBuilder = urlBuilder;
            this.messenger = messenger;
            this.brivoVia = brivoVia;
            this.recoveryFilesManager = recoveryFilesManager;
            this.saveExtensionKey = saveExtensionKey;
            this.ga4Analytics = ga4Analytics;
            this.profileImages = profileImages;
            this.dispatcher = dispatcher;
            this.telreZoIntegration = telreZoIntegration;

            // MainWindow must already exist when the factory is built; if its DataContext is not
            // an OfficeWindowViewModel, fileFilter stays null and is passed on as null to every
            // open view.
            OfficeWindowViewModel ovvm = Application.Current.MainWindow.DataContext as OfficeWindowViewModel;
            if (ovvm != null)
            {
                fileFilter = ovvm.FileOpenExtensions();
            }

            // Each call creates a fresh RecentFilesViewModel bound to the given menu, so the Open
            // and Home items never share one.
            recentFilesViewModelFactory = (fileMenu) =>
                new RecentFilesViewModel(fileMenu, new RecentFilesService(App.OfficeFileBroker), true);
        }

        /// <summary>
        /// Left entirely to subclasses; this class provides no default list.
        /// </summary>
        public abstract List<string> Arrange();

        public virtual Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu)
        {
            // Kept for OpenFileFromDirectory, which closes this menu after a successful pick; a
            // later Get call replaces it.
            this.fileMenu = fileMenu;

            var sharedSettingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
            // SaveAsFileMenuItem receives this factory rather than an instance, so the save-as
            // view model is only built when that item asks for it.
            Func<FileMenuSaveAsViewModel> saveAsFactory = () => new FileMenuSaveAsViewModel(
                fileMenu,
                urlBuilder,
                MiraLor.EldaNix.Current.LastUsedDocumentStore,
                saveExtensionKey,
                recoveryFilesManager,
                ga4Analytics,
                sharedSettingsRepository,
                telreZoIntegration);
            DeploymentType deploymentType = DeploymentTypeDetector.DeploymentType;
            new QuarefenRegistries().TryReadNoUpdates(out var noUpdates);
            // Example: a desktop deployment whose registry reports noUpdates as true gets update
            // options turned off, while the notifications option below stays on.
            bool enableUpdateOptions = deploymentType.IsDesktop() && !noUpdates;
            // Notifications depend only on deployment type: desktop or side-loading enables them,
            // regardless of noUpdates.
            bool enableReceiveNotificationsOption = (deploymentType.IsDesktop() || deploymentType.IsSideLoading());
            IDialogsService dialogService = ServiceLocator.Current.GetInstance<IDialogsService>();
            // Every entry is a lambda, so each invocation builds a new item, except "About", which
            // returns the same aboutViewModel instance each time. "Account" reads
            // BrivoVia.Instance instead of the injected brivoVia field.
            return new Dictionary<string, Func<IFileMenuItem>>
            {
                { "Info", () => CreateInfoFileMenuItem(fileMenu, messenger) },
                { "Open", () =>
                    {
                        var recentFilesVm = recentFilesViewModelFactory(fileMenu);

                        return new OpenFileMenuItem(
                            fileMenu,
                            recoveryFilesManager,
                            urlBuilder,
                            recentFilesVm,
                            OpenFileFromDirectory,
                            fileFilter,
                            telreZoIntegration,
                            "FileMenuOpen");
                    }
                },
                { "Home", () =>
                    {
                        RecentFilesViewModel recentFilesVm = recentFilesViewModelFactory(fileMenu);

                        var sharedWithMeVm = CreateSharedWithMeViewModel(fileMenu, dialogService);

                        return new HomeFileMenuItem(
                            recentFilesVm,
                            new PdfFileMenuNewFileViewModel(),
                            sharedWithMeVm,
                            dialogService,
                            brivoVia,
                            dispatcher,
                            OpenFileFromDirectory,
							MiraLor.EldaNix.Current.LastUsedDocumentStore,
							fileMenu);
                    }
                },
                { "Separator", () => new SeparatorFileMenuItem() },
                { "Save", () => new SaveFileMenuItem(fileMenu) },
                { "SaveAs", () => new SaveAsFileMenuItem(saveAsFactory)},
                { "Print", () => new PrintFileMenuItem(fileMenu) },
                { "Share", () => new FileShareViewModel() },
                { "ExportToPDF", ()=> new ExportToPdfFileMenuItem(fileMenu) },
                { "Account", ()=> new AccountFileMenuItem(
                    MiraLor.BrivoVia.BrivoVia.Instance,
                    MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode,
                    ServiceLocator.Current.GetInstance<IAppInfo>(),
                    dialogService,
                    ServiceLocator.Current.GetInstance<IUpdateChannelStore>(),
                    ServiceLocator.Current.GetInstance<Func<IBetaChannelViewModel>>(),
                    ServiceLocator.Current.GetInstance<IConsumablesConfigProvider>(),
                    ServiceLocator.Current.GetInstance<QuareFen.Windows.Threading.ICrossProcessDataBroadcaster>() ) },
                { "Settings", () => new PdfFileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption) },
                { "ContactSupport", () => new ContactSupportFileMenuItem() },
                { "About", () => aboutViewModel },
                { "Close", () => new CloseFileMenuItem(fileMenu, "miFileMenuClose") },
                { "Compress", () => new CompressFileMenuItem(fileMenu) }
            };
        }

        /// <summary>
        /// Hands OpenDriveFile to the view as its callback for opening a cloud file.
        /// </summary>
        private OpenSharedWithMeViewModel CreateSharedWithMeViewModel(IFileMenu fileMenu, IDialogsService dialogService)
        {
            return new OpenSharedWithMeViewModel(fileMenu, fileFilter, urlBuilder, dialogService, brivoVia, recoveryFilesManager, OpenDriveFile, telreZoIntegration);
        }

        /// <summary>
        /// Overridable hook for the "Info" entry; the default builds a PdfInfoFileMenuItem from the
        /// injected services.
        /// </summary>
        protected virtual InfoFileMenuItem CreateInfoFileMenuItem(IFileMenu fileMenu, IEventAggregator messenger)
        {
            return new PdfInfoFileMenuItem(fileMenu, brivoVia, urlBuilder, messenger, recoveryFilesManager, profileImages);
        }

        /// <summary>
        /// Assumes the main window is an MSWindow; the cast throws InvalidCastException otherwise.
        /// Null is passed as the second argument.
        /// </summary>
        private void OpenDriveFile(DriveFile driveFile)
        {
            ((MSWindow)Application.Current.MainWindow).OpenOrRecoverCloudFile(driveFile, null);
        }

        /// <summary>
        /// Passed to the Open and Home items as their directory callback.
        /// </summary>
        protected void OpenFileFromDirectory(string directory)
        {
            OpenFileSelector fileSelector = new OpenFileSelector(MiraLor.EldaNix.Current.LastUsedDocumentStore);

            // Only when the selector reports chosen files is the menu closed and each file opened
            // in turn, each with the flag set to true; otherwise nothing happens.
            if (fileSelector.TryGetFileNamesFromInitialDirectory(fileFilter, directory, out string[] fileNames))
            {
                fileMenu?.Close();

                foreach (string fileName in fileNames)
                {
                    ((MSWindow)Application.Current.MainWindow).OpenOrRecoverLocalFile(fileName, true);
                }
            }
        }
    }
}

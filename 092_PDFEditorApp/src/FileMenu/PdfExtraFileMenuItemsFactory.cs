/*
 * Builds the PDF editor's file menu on top of a base factory. Arrange fixes the order of item ids,
 * and Get maps each id to a factory that creates the item on demand. Get takes the base mapping,
 * replaces the Open, Contact Support and Close entries, and adds Home and Create. Open and Home
 * both use the recent-files view model held by the running application, so every menu shares that
 * one instance.
 */
using QuareFen.Core.Contracts.Interfaces;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels;
using QuareFen.Presentation.RecentFiles;
using OfficeSuite.BrivoVia.FileTransfer;
using PDFCommon.FileMenu;
using PDFCommon.ViewModels.FileMenu;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows;

namespace PDFEditorApp.FileMenu
{
    /// <summary>
    /// Ids for the two entries this factory adds beyond those in PdfFileMenuItemId.
    /// </summary>
    internal class PdfExtraFileMenuItemId
    {
        public const string Create = "Create";
        public const string Home = "Home";
    }

    public class PdfExtraFileMenuItemsFactory : PdfFileMenuItemsFactory
    {
        private readonly IOfficeSuiteUrlBuilder urlBuilder;
        private readonly IRecoveryFilesManager recoveryFilesManager;
        private readonly IWebCartManager webCartManager;
        /// <summary>
        /// Maps a file menu to the application-wide recent-files view model after pointing that
        /// shared instance at the menu. Because the instance is shared, it keeps only the menu
        /// passed in last.
        /// </summary>
        private readonly Func<IFileMenu, RecentFilesViewModel> recentFilesViewModelFactory;
        private readonly ITranslationConfigProvider translationConfigProvider;
        private readonly IHttpFileTransfer fileTransfer;
        private readonly ITelreZoIntegration telreZoIntegration;

        public PdfExtraFileMenuItemsFactory(FileMenuAboutViewModel aboutViewModel,
            IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger,
            IRecoveryFilesManager recoveryFilesManager,
            IWebCartManager webCartManager,
            ProfileImages profileImages,
            IDispatcher dispatcher,
            ITranslationConfigProvider translationConfigProvider,
            IHttpFileTransfer fileTransfer,
            ITelreZoIntegration telreZoIntegration): base(aboutViewModel, urlBuilder, messenger,
            BrivoVia.Instance, recoveryFilesManager, new CommonSaveExtensionKey(), new MSGA4AnalyticsImpl(),
            profileImages)
        {
            this.urlBuilder = urlBuilder;
            this.recoveryFilesManager = recoveryFilesManager;
            this.webCartManager = webCartManager;
            this.translationConfigProvider = translationConfigProvider;
            this.fileTransfer = fileTransfer;
            this.telreZoIntegration = telreZoIntegration;
            recentFilesViewModelFactory = fileMenu =>
            {
                // The cast requires the running application to be an OfficeDocumentApplication;
                // otherwise it throws InvalidCastException.
                var recentFilesViewModel = ((OfficeDocumentApplication) Application.Current).RecentFilesViewModel;
                recentFilesViewModel.FileMenu = fileMenu;
                return recentFilesViewModel;
            };
        }

        /// <summary>
        /// Gives the top-to-bottom order of the menu: Home and Create come first, followed by the
        /// base ids from Open through About.
        /// </summary>
        public override List<string> Arrange()
        {
            return new List<string>
            {
                PdfExtraFileMenuItemId.Home,
                PdfExtraFileMenuItemId.Create,
                PdfFileMenuItemId.Open,
                PdfFileMenuItemId.Info,
                PdfFileMenuItemId.Save,
                PdfFileMenuItemId.SaveAs,
                PdfFileMenuItemId.Compress,
                PdfFileMenuItemId.Print,
                PdfFileMenuItemId.Share,
                PdfFileMenuItemId.Close,
                PdfFileMenuItemId.Account,
                PdfFileMenuItemId.Settings,
                PdfFileMenuItemId.ContactSupport,
                PdfFileMenuItemId.About
            };
        }

        public override Dictionary<string, Func<IFileMenuItem>> Get(IFileMenu fileMenu)
        {
            // Entries are set through the indexer, so existing base entries are overwritten rather
            // than duplicated. No item is built until its factory is invoked.
            var items = base.Get(fileMenu);
            items[PdfFileMenuItemId.Open] = () =>
            {
                var recentFilesViewModel = recentFilesViewModelFactory(fileMenu);
                // The extension filter is null when the main window's data context is not an
                // OfficeWindowViewModel. A new LocalFileOpener is created for each Open item.
                return new PDFExtraOpenFileMenuItem(
                    fileMenu,
                    recoveryFilesManager,
                    urlBuilder,
                    recentFilesViewModel,
                    new LocalFileOpener(messenger),
                    (EldaNix.Current.MainWindow.DataContext as OfficeWindowViewModel)?.FileOpenExtensions(),
                    telreZoIntegration);
            };
            items[PdfExtraFileMenuItemId.Create] = () => new FileCreateViewModel(fileMenu);
            // Unlike the Open entry, this passes the shared recent-files view model without
            // setting its FileMenu.
            items[PdfExtraFileMenuItemId.Home] = () => new HomeFileMenuItem(((OfficeDocumentApplication) Application.Current).RecentFilesViewModel,
                new FeaturesListViewModel(fileMenu, urlBuilder, recoveryFilesManager, messenger, webCartManager,
                    translationConfigProvider, fileTransfer, telreZoIntegration), messenger);
            items[PdfFileMenuItemId.ContactSupport] = () => new HelpFileMenuItem();
            items[PdfFileMenuItemId.Close] = () => new CloseFileMenuItem(fileMenu, "miStartFileMenuClose");
            return items;
        }
    }
}

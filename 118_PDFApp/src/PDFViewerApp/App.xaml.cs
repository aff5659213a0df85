/*
 * Adapts the shared office application base to the PDF viewer by overriding its hooks to supply
 * the PDF window, view models, settings, recent-files filtering, startup command handling and
 * locked features. The constructor sets PDF-wide visuals and commands. OnStartup prepares
 * encodings, dependency registration, the PDF module and the application identity before the base
 * startup runs, and OnExit cleans up the module after the base exit. ActivePdfDocumentViewModel
 * reads the current document through the main window's data context.
 */
using MSLog = MiraLor.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using CommonServiceLocator;
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFCommon.Utils;
using MiraLor.Wpf.Utils;
using PDFCommon.ViewModels;
using PDFCommon.ViewModels.FileMenu.Settings;
using PDFViewerApp.DIConfig;
using PDFViewerApp.LockedFeatures;
using MiraLor;
using MiraLor.Cloud;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.LockedFeatures;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.RecentFiles;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.RecentFiles.ViewModels;
using QuareFen.Presentation.RecentFiles;
using MiraLor.ResourceManagement;
using MiraLor.TagManager.Providers.Translation;
using MiraLor.ViewModels;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using OfficeSuite.BrivoVia.FileTransfer;
using OfficeSuite.BrivoVia;
using OfficeSuite.Organizer.Common;
using PDFCommon.ViewModels.FileMenu;
using MSApp = MiraLor.EldaNix;

namespace PDFViewerApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Set by CreateWindow to the window it returns.
        /// </summary>
        private PDFViewerWindow _mWindow;

        #region Activation Manager and Splash Screen

        public override ITipsOfTheDay TipsOfTheDay { get; } = new PDFCommon.LockedFeatures.PdfTipsOfTheDay(new PdfViewerRelatedFeatures());
        #endregion

        protected override MSWindow CreateWindow()
        {
            _mWindow = new PDFViewerWindow(MiraLor.CommonServiceLocator.ExportPdfFormats);
            return _mWindow;
        }

        /// <summary>
        /// Built over its own PdfViewerRelatedFeatures instance, separate from the one used by
        /// TipsOfTheDay.
        /// </summary>
        public override ILockedFeatures LockedFeatures { get; } = new PDFCommon.LockedFeatures.PdfLockedFeatures(
            new PdfViewerRelatedFeatures()
        );

        #region Startup Fix For File Menu
        protected override bool OpenFileMenuOnNoDocumentStartup { get; } = true;
        #endregion

        protected override string StartupProtocolName => "officesuitepdfprotocol";

        #region Constructor
        /// <summary>
        /// The base constructor receives the PDF settings file path and the application's display
        /// name.
        /// </summary>
        public App()
           : base(PathConstants.PdfSettingFile, "OfficeSuite PDF")
        {
            // Registers the PDFCommon assembly with its image URI for the DPI-aware image tools.
            MiraLor.DpiAwareImageTools.SetAdditionalAssemblies(new Dictionary<string, string>
            {
                { PDFApplication.PDFCommonAssemblyName, PDFApplication.PDFCommonImageUriString },
            });

            // Starts as null and is passed by reference to EnsureCursor, whose result becomes the
            // free-draw cursor.
            System.Windows.Input.Cursor cursor = null;
            PDF.Controls.Cursors.FreeDraw = CursorUtils.EnsureCursor(ref cursor, "Sight.cur");

            // An alpha of 128 out of 255 makes the selection roughly half transparent over the
            // blue RGB 51, 153, 255.
            PdfColors.SelectionColor = Color.FromArgb(128, 51, 153, 255);

            ControlsManager.Initialize(new PDFCommands(), "");
        }
        #endregion

        #region Positioning for File Menu Setting Options
        public override FileMenuSettingsViewModel GetFileMenuSettings(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
        {
            return new PDFCommon.ViewModels.FileMenu.Settings.PdfFileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption);
        }
        #endregion

        #region Hide Back Button
        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams)
        {
            return new PdfWindowViewModel(windowViewModelParams, ServiceLocator.Current.GetInstance<ITranslationConfigProvider>());
        }
        #endregion

        #region OnStartup
        /// <summary>
        /// Every step here runs before base.OnStartup, so the setup is in place when the base
        /// startup logic begins.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Makes code-page encodings such as Windows-1252 available, which .NET Core and later
            // do not provide by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Must run before the ServiceLocator.Current.GetInstance calls elsewhere in this
            // class, which resolve their services from this configuration.
            DependencyConfig.Setup();

            PDF.Module.Startup((PDF.Environment)PDFApplication.Environment);
            AppStartupInfo.RecordCheckpoint("PDF.Module.Startup");

            MSApp.SetApplicationID(ApplicationID.PDF);
            MSApp.SetApplicationName("OfficeSuite PDF");
            MSApp.SetApplicationIconName("PDFReader.ico");

            EnableCallOuts();

            base.OnStartup(e);
        }
        #endregion

        #region Recent Files
        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            // The filter named "pdfs" accepts only the extensions listed in
            // AllSupportedExtensions.
            var pdfRecentFileFilter = new RecentFileFilter("pdfs");

            pdfRecentFileFilter.AddSupportedExtensions(PdfSupportedExtensions.AllSupportedExtensions);

            var telreZoIntegration = ServiceLocator.Current.GetInstance<ITelreZoIntegration>();
            var httpFileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();

            // The factory builds a new RecentFilesService for each user it is given, reusing the
            // same filter and resolving the repository afresh on each call.
            return new RecentFilesViewModel(Messenger, BrivoVia.Instance, pdfRecentFileFilter, user => new RecentFilesService(user, ServiceLocator.Current.GetInstance<IRecentFilesRepository>(), BrivoVia.Instance, pdfRecentFileFilter, new Logger()), httpFileTransfer, telreZoIntegration);
        }
        #endregion

        #region OnExit
        protected override void OnExit(ExitEventArgs e)
        {
            // Reverses the startup order: the PDF module starts before the base startup, and it is
            // cleaned up only after the base exit has run.
            base.OnExit(e);

            PDF.Module.Cleanup();
        }
        #endregion

        #region CreateMSFactoryCreater
        protected override MSFactoryCreater CreateMSFactoryCreater()
        {
            return new PdfFactoryCreatorClass();
        }
        #endregion

        #region CreateStartupCommand
        /// <summary>
        /// Turns the parsed command-line arguments into a startup command for the given window.
        /// </summary>
        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window)
        {
            return new PdfStartupCommandFactory(window, Messenger).Create(arguments);
        }
        #endregion

        #region ActivePdfDocumentViewModel property

        public static PdfDocumentViewModel ActivePdfDocumentViewModel
        {
            get
            {
                // Returns null when there is no main window, when its DataContext is not a
                // PdfWindowViewModel, or when its document is not a PdfDocumentViewModel.
                return (Current.MainWindow?.DataContext as PdfWindowViewModel)?.Document as PdfDocumentViewModel;
            }
        }
        #endregion

        /// <summary>
        /// Adds no behaviour of its own and only calls the base implementation.
        /// </summary>
        protected override void ShowMainWindow()
        {
            base.ShowMainWindow();
        }
    }
}

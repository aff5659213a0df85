/*
 * Configures the PDF editor application on top of OfficeDocumentApplication. The constructor
 * registers image resource assemblies, the free-draw cursor, the selection colour, the command set
 * and click analytics. OnStartup registers code-page encodings, sets up the dependency container,
 * starts the PDF module and sets the application identity before passing control to the base
 * startup. The overrides supply the window, view models, recent-files model, startup command and
 * argument parser, and several of them resolve services through ServiceLocator. OnExit runs the
 * base exit before cleaning up the PDF module.
 */
using MiraLor;
using MiraLor.Cloud;
using MiraLor.CommandLine;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.RecentFiles.DataFilters;
using QuareFen.Presentation.RecentFiles;
using MiraLor.ResourceManagement;
using MiraLor.ViewModels;
using MiraLor.Wpf.Utils;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Framework;
using QuareFen.Telemetry;
using OfficeSuite.BrivoVia;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using OfficeSuite.BrivoVia.FileTransfer;
using PDF;
using PDF.Controls;
using PDFCommon;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFEditorApp.CommandLine;
using PDFEditorApp.DIConfig;
using PDFEditorApp.LockedFeatures;
using PDFEditorApp.ViewModels;
using PDFEditorApp.ViewModels.FileMenu;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows;

namespace PDFEditorApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : OfficeDocumentApplication
    {
        /// <summary>
        /// Set by CreateWindow, which returns the same instance to the base class.
        /// </summary>
        private PDFEditorWindow mWindow;

        protected override string RegistryProductName { get; } = "PDFExtra";
        protected override bool OpenFileMenuOnNoDocumentStartup { get; } = false;
        /// <summary>
        /// Created once when the application is constructed.
        /// </summary>
        public override MiraLor.LockedFeatures.ILockedFeatures LockedFeatures { get; } = new PdfExtraLockedFeatures(new PdfEditorRelatedFeatures());
        /// <summary>
        /// An expression-bodied property, so each read creates a new tips object.
        /// </summary>
        public override ITipsOfTheDay TipsOfTheDay => new PdfExtraTipsOfTheDay(new PdfEditorRelatedFeatures());

        protected override string StartupProtocolName { get; } = "com.quarefen.pdfextrauwp";

        protected override MSWindow CreateWindow()
        {
            this.mWindow = new PDFEditorWindow();
            return this.mWindow;
        }

        public App() : base(PathConstants.PdfSettingFile, "PDF Extra")
        {
            // Adds two assembly-name to pack-URI pairs for DpiAwareImageTools, one of which comes
            // from PDFApplication constants.
            DpiAwareImageTools.SetAdditionalAssemblies(
                new Dictionary<string, string>()
                {
                    { PDFApplication.PDFCommonAssemblyName,  PDFApplication.PDFCommonImageUriString},
                    { "PDFEditor.Apps.Common",  "pack://application:,,,/PDFEditor.Apps.Common;component"}
                });

            // The local starts null and is passed by reference, so EnsureCursor receives no
            // existing cursor, and its result is stored in Cursors.FreeDraw.
            System.Windows.Input.Cursor freeDrawCursor = null;
            Cursors.FreeDraw = CursorUtils.EnsureCursor(ref freeDrawCursor, "Sight.cur");
            // An alpha of 128 out of 255 makes the selection fill half transparent, so the content
            // under it stays visible.
            PdfColors.SelectionColor = System.Windows.Media.Color.FromArgb(128, 51, 153, 255);

            MiraLor.ResourceManagement.ControlsManager.Initialize(new PDFCommon.PDFCommands(), "");

            PDFCommon.Utils.Analytics.RegisterClickAnalytics();
        }

        public override FileMenuSettingsViewModel GetFileMenuSettings(bool enableUpdateOptions, bool enableReceiveNotificationsOption)
        {
            return new PdfExtraFileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption);
        }

        protected override OfficeWindowViewModel CreateViewModel(IWindowViewModelParams windowViewModelParams)
        {
            // Resolves a factory delegate rather than a view model, then invokes it with the given
            // parameters; this depends on DependencyConfig.Setup having run.
            return ServiceLocator.Current.GetInstance<Func<IWindowViewModelParams, PdfExtraWindowViewModel>>()(windowViewModelParams);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Makes legacy code-page encodings available through Encoding.GetEncoding, which .NET
            // Core and later do not provide by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // ServiceLocator lookups in CreateViewModel and CreateRecentFilesViewModel depend on
            // this container setup.
            DependencyConfig.Setup();
            PDF.Module.Startup(PDFApplication.Environment);
            // Records a named checkpoint once module startup has returned.
            AppStartupInfo.RecordCheckpoint("PDF.Module.Startup");

            MiraLor.EldaNix.SetApplicationID(ApplicationID.PDF_Extra);
            MiraLor.EldaNix.SetApplicationName("PDF Extra");
            MiraLor.EldaNix.SetApplicationIconName("PDFExtra.ico");
            MiraLor.EldaNix.SetDefaultFileTypeIconName("PDFExtraDefaultFileType.ico");

            this.EnableCallOuts();
            // Called last, after the module and the application identity are in place.
            base.OnStartup(e);
        }

        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            // This single filter instance is shared by the view model and by every service the
            // lambda below creates, so the extensions added next apply to both.
            var recentFileFilter = new RecentFileFilter("pdfs");

            var fileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();

            recentFileFilter.AddSupportedExtensions(PdfSupportedExtensions.AllSupportedExtensions);

            var telreZoIntegration = ServiceLocator.Current.GetInstance<ITelreZoIntegration>();
            // The lambda builds a new RecentFilesService for each user passed to it, resolving the
            // repository from the locator on every call.
            return new RecentFilesViewModel(
                Messenger,
                BrivoVia.Instance,
                recentFileFilter,
                user => new MiraLor.RecentFiles.ViewModels.RecentFilesService(
                    user,
                    ServiceLocator.Current.GetInstance<IRecentFilesRepository>(),
                    BrivoVia.Instance,
                    recentFileFilter,
                    new Logger()),
                fileTransfer, telreZoIntegration);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // The reverse of startup order: the base exit runs first, then the PDF module started
            // in OnStartup is cleaned up.
            base.OnExit(e);
            PDF.Module.Cleanup();
        }

        protected override MSFactoryCreater CreateMSFactoryCreater()
        {
            return new PdfFactoryCreatorClass();
        }

        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MSWindow window)
        {
            StartupCommandFactory commandFactory = new PdfEditorStartupCommandFactory(window, Messenger);
            // The factory turns the parsed argument dictionary into a command bound to the given
            // window and messenger.
            return commandFactory.Create(arguments);
        }

        protected override CommandLineArgumentsParser CreateCommandLineArgumentParser(MiraLor.IUserTemplateDocumentManager userTemplateDocumentManager, string startupProtocolName)
        {
            return new PDFEditorCommandLineArgumentsParser(userTemplateDocumentManager, startupProtocolName);
        }

        public static PdfDocumentViewModel ActivePdfDocumentViewModel
        {
            get
            {
                // Yields null when there is no current application or main window, or when the
                // DataContext is not a PdfWindowViewModel.
                PdfWindowViewModel wVm = (((Application.Current))?.MainWindow?.DataContext as PdfWindowViewModel);
                // Also null when the window's document is not a PdfDocumentViewModel.
                return wVm?.Document as PdfDocumentViewModel;
            }
        }

        protected override void ShowMainWindow()
        {
            // Adds no behaviour and only delegates to the base implementation.
            base.ShowMainWindow();
        }
    }
}

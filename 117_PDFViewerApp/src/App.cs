/*
 * Configures and runs the PDF viewer on top of OfficeDocumentApplication, supplying the window,
 * view models, recent-files filter, factory and startup command that the base class asks for
 * through overrides. The constructor sets up image lookup, the free-draw cursor, the selection
 * color and the controls manager. OnStartup then sets up dependencies, starts Module, registers
 * the application identity with EldaNix and installs PDF setting defaults before base startup
 * runs. OnExit runs base shutdown first and Module.Cleanup after it.
 */
using MiraLor;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using PDF;
using PDF.Controls;
using PDF.Views;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFCommon.LockedFeatures;
using PDFCommon.ViewModels;
using PDFCommon.Utils;
using PDFToolBox.Types;
using PDFViewerApp.Dialogs;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media;
using MiraLor.RecentFiles;
using PDFCommon.ViewModels.FileMenu.Settings;
using PDFViewerApp.DIConfig;
using System.Collections.Generic;
using MiraLor.LockedFeatures;
using MiraLor.ViewModels;
using MiraLor.CommandLine.Commands;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.RecentFiles.DataFilters;
using MiraLor.BrivoVia;

namespace PDFViewerApp
{
    public partial class App : OfficeDocumentApplication
    {
        /// <summary>
        /// Holds the window made by CreateWindow; stays null until the base class calls that
        /// override.
        /// </summary>
        private PDFViewerWindow mWindow;

        /// <summary>
        /// Settings is reached through dynamic, so a missing PDF member fails only at runtime, not
        /// at compile time.
        /// </summary>
        private void InitializePdfSettings()
        {
            ((dynamic)Settings).PDF.SetInitializer(new SharedSettings.CreateDefaultValueForPropertyDelegate((name) =>
            {
                // Only IsUseLogicalPageNumbers gets a default (true); any other property name
                // yields null.
                switch (name)
                {
                    case "IsUseLogicalPageNumbers":
                        return true;
                    default:
                        return null;
                }
            }));
        }

        protected override MSWindow CreateWindow()
        {
            mWindow = new PDFViewerWindow();

            return mWindow;
        }

        public override ILockedFeatures LockedFeatures { get; } = new PdfLockedFeatures(new PdfRelatedFeatures());

        public override ITipsOfTheDay TipsOfTheDay { get; } = new PdfTipsOfTheDay(new PdfRelatedFeatures());

        public App()
            : base(PathConstants.PdfSettingDataFile)
        {
            DpiAwareImageTools.SetAdditionalAssemblies(new List<string>
            {
                PDFApplication.PDFCommonImageUriString,
            });

            Cursor tmpCursor = null;
            // tmpCursor is a local null slot passed by ref; the cursor that EnsureCursor returns
            // is what FreeDraw receives.
            Cursors.FreeDraw = CursorUtils.EnsureCursor(ref tmpCursor, "Sight.cur");
            // Alpha 128 of 255 makes the selection about half transparent, so page content stays
            // visible beneath it.
            PdfColors.SelectionColor = Color.FromArgb(128, 51, 153, 255);
            
            ControlsManager.Initialize(new PDFCommands(), string.Empty);
        }

        public override FileMenuSettingsViewModel GetFileMenuSettings(bool enableUpdateOptions)
        {
            return new PdfFileMenuSettingsViewModel(enableUpdateOptions);
        }

        protected override OfficeWindowViewModel CreateViewModel()
        {
            return new PdfWindowViewModel();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            DependencyConfig.Setup();

            Module.Startup();

            EldaNix.SetApplicationID(ApplicationID.Pdf);

            EldaNix.SetApplicationName("OfficeSuite PDF");
            EldaNix.SetApplicationIconName("PDFReader.ico");

            // Runs before base.OnStartup, so the PDF defaults are in place by the time base
            // startup reads settings.
            InitializePdfSettings();
            base.OnStartup(e);
        }


        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            // Starts from the "pdf" filter and then adds every extension in
            // PdfSupportedExtensions.AllSupportedExtensions.
            var filter = new RecentFileFilter("pdf");
            filter.AddSupportedExtensions(PdfSupportedExtensions.AllSupportedExtensions);
            return new RecentFilesViewModel(RecentGlobalCommands, BrivoVia.Instance, filter);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);

            // Runs only after base shutdown returns, so Module is still available throughout
            // base.OnExit.
            Module.Cleanup();
        }

        protected override MSFactoryCreater CreateMSFactoryCreater()
        {
            return new PdfViewerFactoryCreatorClass();
        }

        protected override IStartupCommand CreateStartupCommand(StartupEventArgs e, MSWindow window)
        {
            var factory = new PdfStartupCommandFactory(window, RecentGlobalCommands);

            return factory.Create(e);
        }

        public static PdfDocumentViewModel ActivePdfDocumentViewModel
        {
            get
            {
                // Yields null when there is no main window, when its DataContext is not a
                // PdfWindowViewModel, or when its Document is not a PdfDocumentViewModel.
                return (EldaNix.Current.MainWindow?.DataContext as PdfWindowViewModel)?.Document as PdfDocumentViewModel;
            }
        }

        protected override void ShowMainWindow()
        {
            base.ShowMainWindow();
        }
    }

}

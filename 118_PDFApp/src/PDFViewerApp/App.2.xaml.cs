/*
 * Builds the PDF viewer on the shared office document application base. The constructor configures
 * process-wide state: DPI-aware image assemblies, the free-draw cursor, annotation settings, the
 * selection color and the command resources. The remaining overrides supply the PDF-specific
 * window, view models, file menu settings, recent-file filtering, factory and startup command.
 * OnStartup sets up dependency registration, the PDF module and the application identity before
 * handing over to the base. OnExit lets the base finish first and then cleans up the PDF module.
 */
using CommonServiceLocator;
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite;
using OfficeSuite.CommandLine.Commands;
using OfficeSuite.Configuration.SettingsContainers;
using OfficeSuite.Controls.FileMenuWindow.Settings.ViewModels;
using OfficeSuite.LockedFeatures;
using OfficeSuite.Logging;
using OfficeSuite.RecentFiles;
using OfficeSuite.RecentFiles.DataFilters;
using OfficeSuite.RecentFiles.ViewModels;
using OfficeSuite.ViewModels;
using PDF;
using PDFCommon;
using PDFCommon.CommandLine.Commands;
using PDFCommon.LockedFeatures;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFCommon.ViewModels.FileMenu.Settings;
using PDFViewerApp.DIConfig;
using PDFViewerApp.LockedFeatures;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using MiraLor = OfficeSuite;
using MSUICNS = OfficeSuite.Controls;
using MSWFUCNS = OfficeSuite.Wpf.Controls;

namespace PDFViewerApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : MiraLor.OfficeDocumentApplication
    {
        /// <summary>
        /// Holds the window that CreateWindow returns; it stays null until the base class calls
        /// CreateWindow.
        /// </summary>
        PDFViewerWindow mWindow = null;

        /// <summary>
        /// Created once per App instance, with PDF locked-feature rules wrapping the viewer-related
        /// feature set.
        /// </summary>
        public override MiraLor.LockedFeatures.ILockedFeatures LockedFeatures { get; } = new PdfLockedFeatures(new PdfViewerRelatedFeatures());

        public override MSUICNS.Dialogs.TipOfTheDay.ITipsOfTheDay TipsOfTheDay
        {
            get
            {
                // No tips-of-the-day source is supplied for this application.
                return null;
            }
        }

        protected override bool OpenFileMenuOnNoDocumentStartup => false;

        protected override string StartupProtocolName { get; } = "officesuitepdfprotocol";

        protected override MiraLor.MSWindow CreateWindow()
        {
            // The window is given the export PDF formats read from the shared service locator, and
            // is kept in mWindow before being returned.
            mWindow = new PDFViewerWindow(MiraLor.CommonServiceLocator.ExportPdfFormats);

            return mWindow;
        }

        public App()
            : base(MiraLor.PathConstants.PdfSettingFile, PDFApplication.PDFApplicationName)
        {
            // Maps the PDFCommon assembly name to its image URI string in the DPI-aware image
            // tools.
            MiraLor.DpiAwareImageTools.SetAdditionalAssemblies(new Dictionary<string, string> { { PDFApplication.PDFCommonAssemblyName, PDFApplication.PDFCommonImageUriString } });

            Cursor test = null;
            // EnsureCursor is passed a local that starts as null, by reference, and its return
            // value becomes the shared free-draw cursor.
            PDF.Controls.Cursors.FreeDraw = CursorUtils.EnsureCursor(ref test, "Sight.cur");

            PDFSettings.Container.ShowAnnotations = new NotifyingProperty<bool>(false, true);
            // Each update to the annotations flatten state is reported as the ANNOTATIONS_FLATTEN
            // feature, carrying the new value.
            PDFSettings.Container.AutoUpdateAnnotationsFlattenState = value => BrivoViaPoster.ReportPdfFeature(PDFCore.PDFViewerEnums.Feature.ANNOTATIONS_FLATTEN, value);

            // Alpha 128 of 255 makes the selection about half transparent, over the RGB color 51,
            // 153, 255.
            PDF.Controls.PdfColors.SelectionColor = Color.FromArgb(128, 51, 153, 255);

            // Initializes the controls manager with the PDF command set and an empty string.
            MiraLor.ResourceManagement.ControlsManager.Initialize(new PDFCommands(), "");
        }

        public override MiraLor.Controls.FileMenuWindow.Settings.ViewModels.FileMenuSettingsViewModel GetFileMenuSettings(bool enableUpdateOptions,
            bool enableReceiveNotificationsOption)
        {
            return new PdfFileMenuSettingsViewModel(enableUpdateOptions, enableReceiveNotificationsOption);
        }

        protected override MiraLor.ViewModels.OfficeWindowViewModel CreateViewModel(MiraLor.ViewModels.IWindowViewModelParams windowViewModelParams)
        {
            return new PdfWindowViewModel(windowViewModelParams);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Dependency registration and PDF module startup run before base.OnStartup, so
            // registrations such as the repository later resolved through ServiceLocator already
            // exist when base startup continues.
            DependencyConfig.Setup();
            PDF.Module.Startup();

            MiraLor.EldaNix.SetApplicationID(MiraLor.ApplicationID.PDFReader);
            MiraLor.EldaNix.SetApplicationName("OfficeSuite PDF");

            MiraLor.EldaNix.SetApplicationIconName("PDFReader.ico");
            EnableCallOuts();

            base.OnStartup(e);
        }

        protected override RecentFilesViewModel CreateRecentFilesViewModel()
        {
            // One filter instance is shared by the view model and by every service the factory
            // below creates, so both apply the same PDF extension list.
            var recentFileFilter = new RecentFileFilter("pdfs");
            recentFileFilter.AddSupportedExtensions(PDFCommon.Utils.PdfSupportedExtensions.AllSupportedExtensions);

            // The factory builds a new RecentFilesService for each user it is called with and
            // resolves the repository from ServiceLocator at that moment, not when the view model
            // is created.
            return new RecentFilesViewModel(Messenger, MiraLor.BrivoVia.BrivoVia.Instance, recentFileFilter, (user) =>
            {
                return new RecentFilesService(user,
                    ServiceLocator.Current.GetInstance<IRecentFilesRepository>(),
                    MiraLor.BrivoVia.BrivoVia.Instance,
                    recentFileFilter,
                    new Logger());
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Runs in the reverse order of startup: the base shuts down first, then the PDF module
            // is cleaned up.
            base.OnExit(e);
            PDF.Module.Cleanup();
        }

        protected override MiraLor.MSFactoryCreater CreateMSFactoryCreater()
        {
            return new PdfFactoryCreatorClass();
        }

        protected override IStartupCommand CreateStartupCommand(Dictionary<string, string> arguments, MiraLor.MSWindow window)
        {
            // The factory is bound to this window and the messenger, and it turns the parsed
            // command-line arguments into the startup command.
            var factory = new PdfStartupCommandFactory(window, Messenger);
            return factory.Create(arguments);
        }

        /// <summary>
        /// Yields null when there is no main window, when its DataContext is not a
        /// PdfWindowViewModel, or when its document is not a PdfDocumentViewModel.
        /// </summary>
        public static PdfDocumentViewModel ActivePdfDocumentViewModel => (Current.MainWindow?.DataContext as PdfWindowViewModel)?.Document as PdfDocumentViewModel;

        protected override void ShowMainWindow()
        {
            base.ShowMainWindow();
        }
    }
}

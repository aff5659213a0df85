using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.ResourceManagement;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Export to PDF: in the document programs' menu (where the edition supports the export, its use tracked as a page
    /// view) the page of the program's export settings, the view model of its factory (MSFactoryCreater's
    /// CreateFileMenuExportToPDFSettingsViewModel, which FileMenuExportToPDF shows with the factory's settings view and
    /// preview; its Export runs the application's export command with the settings). Where the program has no such
    /// settings (the PDF programs', presentations') it runs the application's export command instead of showing a page.
    /// </summary>
    public class ExportToPdfFileMenuItem : FileMenuItem
    {
        private const string ExportToPdfTitleResourceKey = "miStartFileMenuExportToPDF";
        private const string ExportToPdfAutomationId = "ExportToPdfItem";

        private readonly IFileMenu fileMenu;
        private readonly IFunctionalitySupport functionalitySupport;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;
        private FileMenuPrintViewModel exportToPdfViewModel;

        public ExportToPdfFileMenuItem(IFileMenu fileMenu) :
            base("ExportToPDF", ExportToPdfAutomationId, ExportToPdfTitleResourceKey)
        {
            this.fileMenu = fileMenu;
        }

        public ExportToPdfFileMenuItem(IFileMenu fileMenu, IApplicationModeViewModel applicationMode, IFunctionalitySupport functionalitySupport,
            INavigationAnalyticsTracker navigationAnalyticsTracker) : this(fileMenu)
        {
            ApplicationMode = applicationMode;
            this.functionalitySupport = functionalitySupport;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
        }

        public IApplicationModeViewModel ApplicationMode { get; }

        public override bool IsAllowed => OfficeCommandsBase.ExportToPDF?.CanExecute(null, EldaNix.Current.MainWindow) == true;

        public override bool IsVisible => functionalitySupport?.SupportsExportToPdf ?? true;

        public override bool IsSelectable => ExportToPdfVM != null;

        /// <summary>The export page's settings, made once by the program's factory (the menu closes when they export); null without a page.</summary>
        public FileMenuPrintViewModel ExportToPdfVM
        {
            get
            {
                if (exportToPdfViewModel == null && ApplicationMode != null)
                {
                    exportToPdfViewModel = MSFactoryCreater.FactoryCreater.CreateFileMenuExportToPDFSettingsViewModel(ApplicationMode);
                    if (exportToPdfViewModel != null)
                        exportToPdfViewModel.ExportedToPDF += (s, e) => fileMenu.Close();
                }
                return exportToPdfViewModel;
            }
        }

        protected override async void OnActivate()
        {
            navigationAnalyticsTracker?.SetPageViewTab("FileMenu", "ExportToPDF", "ExportToPDF");
            if (ExportToPdfVM == null)
            {
                fileMenu.RunAppCommand(OfficeCommandsBase.ExportToPDF);
            }
            else if (!ExportToPdfVM.IsLoading)
            {
                await ExportToPdfVM.Init();
            }
        }

        protected override void OnDeactivate() => exportToPdfViewModel?.OnDeactivated();
    }
}

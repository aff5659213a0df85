using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.ResourceManagement;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Export to PDF runs the application's export command instead of showing a page. In the document programs'
    /// menu it shows where the edition supports the export, and its use is tracked as a page view.
    /// </summary>
    public class ExportToPdfFileMenuItem : NonSelectableFileMenuItem
    {
        private const string ExportToPdfTitleResourceKey = "miStartFileMenuExportToPDF";
        private const string ExportToPdfAutomationId = "ExportToPdfItem";

        private readonly IFileMenu fileMenu;
        private readonly IFunctionalitySupport functionalitySupport;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;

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

        protected override void OnActivate()
        {
            navigationAnalyticsTracker?.SetPageViewTab("FileMenu", "ExportToPDF", "ExportToPDF");
            fileMenu.RunAppCommand(OfficeCommandsBase.ExportToPDF);
        }
    }
}

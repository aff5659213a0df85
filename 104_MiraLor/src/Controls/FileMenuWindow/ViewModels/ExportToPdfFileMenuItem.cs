using System.Windows.Input;
using MiraLor.ResourceManagement;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// Export to PDF runs the application's export command instead of showing a page.
    /// </summary>
    public class ExportToPdfFileMenuItem : NonSelectableFileMenuItem
    {
        private const string ExportToPdfTitleResourceKey = "miStartFileMenuExportToPDF";
        private const string ExportToPdfAutomationId = "ExportToPdfItem";

        private readonly IFileMenu fileMenu;

        public ExportToPdfFileMenuItem(IFileMenu fileMenu) :
            base("ExportToPDF", ExportToPdfAutomationId, ExportToPdfTitleResourceKey)
        {
            this.fileMenu = fileMenu;
        }

        public override bool IsAllowed => OfficeCommandsBase.ExportToPDF?.CanExecute(null, EldaNix.Current.MainWindow) == true;

        protected override void OnActivate()
        {
            fileMenu.RunAppCommand(OfficeCommandsBase.ExportToPDF);
        }
    }
}

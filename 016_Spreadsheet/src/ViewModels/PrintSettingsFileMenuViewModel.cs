using System.Threading.Tasks;
using ExcelLibInterop;
using MiraLor;
using MiraLor.AppMode;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The file menu's print page for a workbook: the common print settings of FileMenuPrintViewModel, over the active
    /// sheet's page setup options that ExcelFactoryCreator reads from the engine; the engine prints.
    /// </summary>
    public class PrintSettingsFileMenuViewModel : FileMenuPrintViewModel
    {
        protected readonly PageSetupUIOptions pageSetupOptions;

        public PrintSettingsFileMenuViewModel(PageSetupUIOptions pageSetupOptions, IApplicationModeViewModel applicationMode)
            : base(applicationMode)
        {
            this.pageSetupOptions = pageSetupOptions;
        }

        /// <summary>
        /// The engine prints the workbook on the chosen printer with the page setup, as many copies as asked; the task
        /// ends when the engine has finished (or the user cancelled).
        /// </summary>
        public override Task PrintCore()
        {
            base.PrintCore();
            var tracker = new PrintProgressTracker();
            return tracker.Execute(() => ExcelLib.Print(Printer?.PrinterFullName, NumberOfCopies, pageSetupOptions, tracker));
        }
    }

    /// <summary>
    /// The file menu's export to PDF page for a workbook: the print page's settings, over page setup options marked as
    /// an export.
    /// </summary>
    public class ExportToPDFSettingsViewModel : PrintSettingsFileMenuViewModel
    {
        public ExportToPDFSettingsViewModel(PageSetupUIOptions pageSetupOptions, IApplicationModeViewModel applicationMode)
            : base(pageSetupOptions, applicationMode)
        {
        }
    }
}

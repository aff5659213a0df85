using MiraLor;
using Spreadsheet.Views;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main window: it hosts 016's ExcelView while a workbook is open (EnsureExcelControl creates it,
    /// ReleaseExcelControl lets it go when the workbook closes); its file menu and commands are MSWindow's.
    /// </summary>
    public partial class ExcelWindow : MSWindow
    {
        private ExcelView excelView;

        public ExcelWindow()
        {
            InitializeComponent();
        }

        internal void EnsureExcelControl()
        {
            if (excelView == null)
            {
                excelView = new ExcelView();
                ExcelHost.Content = excelView;
            }
        }

        internal void ReleaseExcelControl()
        {
            if (excelView != null)
            {
                ExcelHost.Content = null;
                excelView.Dispose();
                excelView = null;
            }
        }
    }
}

using System.Windows.Input;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Dialogs.Utils;
using MiraLor.ResourceManagement;
using Spreadsheet.Dialogs;
using Spreadsheet.Views;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main window: it hosts 016's ExcelView while a workbook is open (EnsureExcelControl creates it,
    /// ReleaseExcelControl lets it go when the workbook closes); its file menu and commands are MSWindow's. Translate (a
    /// premium feature) asks for the languages in the translate dialog and translates the workbook into a new one.
    /// </summary>
    public partial class ExcelWindow : MSWindow
    {
        private ExcelView excelView;

        public ExcelWindow()
        {
            InitializeComponent();
            CommandBindings.Add(new PremiumFeatureCommandBinding(OfficeCommandsBase.Translate, "Translate", TranslateExecuted,
                (s, e) => e.CanExecute = ViewModel?.Document?.TranslationViewModel != null));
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

        private async void TranslateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var document = ViewModel.Document;
            if (new TranslateDialog(document.TranslationViewModel) { Owner = this }.ShowDialog() == true)
            {
                await TranslateUtils.TranslateWithDialog(document.TranslationViewModel, document.UserProvider, this);
            }
        }
    }
}

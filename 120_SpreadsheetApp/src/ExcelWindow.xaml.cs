using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Dialogs.Utils;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main window: while a workbook is open (EnsureExcelControl, until ReleaseExcelControl) it shows
    /// the formula bar, 016's ExcelView in a scroll viewer with the in-cell editor over it, the sheet tabs and the zoom,
    /// on the workbook's view models; its file menu and commands are MSWindow's. Translate (a premium feature) asks for
    /// the languages in the translate dialog and translates the workbook into a new one; Export to PDF asks where and
    /// the engine exports (past the locked-feature check); the print page's Print has the engine print.
    /// </summary>
    public partial class ExcelWindow : MSWindow
    {
        private ExcelView excelView;
        private FormulaBoxViewModel formulaBox;

        public ExcelWindow()
        {
            InitializeComponent();
            CommandBindings.Add(new PremiumFeatureCommandBinding(OfficeCommandsBase.Translate, "Translate", TranslateExecuted,
                (s, e) => e.CanExecute = ViewModel?.Document?.TranslationViewModel != null));
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.ExportToPDF, ExportToPdfExecuted,
                (s, e) => e.CanExecute = ViewModel?.HasDocument == true && !HasRunningTask));
        }

        internal void EnsureExcelControl()
        {
            if (excelView == null)
            {
                formulaBox = ViewModelsFactory.FormulaBoxViewModel;
                formulaBox.PropertyChanged += FormulaBox_PropertyChanged;
                FormulaBar.DataContext = InplaceEditor.DataContext = formulaBox;
                SheetTabs.DataContext = ViewModelsFactory.SheetsViewModel;
                ZoomBar.DataContext = ViewModelsFactory.ZoomViewModel;
                excelView = new ExcelView();
                ExcelHost.Content = excelView;
                SheetArea.Visibility = Visibility.Visible;
            }
        }

        internal void ReleaseExcelControl()
        {
            if (excelView != null)
            {
                SheetArea.Visibility = Visibility.Collapsed;
                formulaBox.PropertyChanged -= FormulaBox_PropertyChanged;
                ExcelHost.Content = null;
                excelView.Dispose();
                excelView = null;
            }
        }

        /// <summary>
        /// An edit begun on the sheet (typing, F2, a cell's drop-down) goes on in the in-cell editor, which takes the keys
        /// with the caret after its text; when the edit ends, the sheet view takes them back. An edit in the formula bar
        /// keeps its focus.
        /// </summary>
        private void FormulaBox_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(FormulaBoxViewModel.InPlaceEditVisible) || FormulaBar.IsKeyboardFocusWithin)
            {
                return;
            }
            if (formulaBox.InPlaceEditVisible)
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
                {
                    InplaceEditor.Focus();
                    InplaceEditor.CaretPosition = InplaceEditor.Document.ContentEnd;
                }));
            }
            else
            {
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Ctrl+P and the file menu show the print page; the page's Print, past its locked-feature check, hands its
        /// settings back with the command and the engine prints them.
        /// </summary>
        protected override void FileMenuPrintExecuted(object sender, EventArgs args)
        {
            if ((args as ExecutedRoutedEventArgs)?.Parameter is FileMenuPrintViewModelBase printPage)
            {
                SetRunningTask(printPage.PrintTheDocument() ?? Task.CompletedTask, "ExcelWindow.Print");
            }
            else
            {
                base.FileMenuPrintExecuted(sender, args);
            }
        }

        /// <summary>
        /// Asks where to write the PDF; the export page's command has passed the locked-feature check and exports with
        /// the page's settings, the file menu's item saves as PDF, whose check Save As makes.
        /// </summary>
        private async void ExportToPdfExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var callback = e.Parameter as CallbackWithResultCommand;
            bool exported = false;
            if (new FileSaver(this).TryGetLocalFilePath(out string filePath, forcedFilter: "*.pdf"))
            {
                Task export = callback != null ? ViewModel.Document.ExportToPdfInternal(filePath, callback.Parameter) : ViewModel.SaveAsLocalFile(filePath, ".pdf", "*.pdf");
                await SetRunningTask(export, "ExcelWindow.ExportToPDF", "SaveAsFailedError", filePath);
                exported = export.Status == TaskStatus.RanToCompletion;
            }
            CloseFileMenuCallback(callback, exported);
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

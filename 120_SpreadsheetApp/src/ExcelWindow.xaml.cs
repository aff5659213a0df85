using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ExcelLibInterop;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Dialogs.Utils;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using MiraLor.Utils.FilesConversion;
using Spreadsheet;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.SideBars;
using Spreadsheet.Views;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main window: while a workbook is open (EnsureExcelControl, until ReleaseExcelControl) it shows
    /// the formula bar, 016's ExcelView in a scroll viewer with 016's ExcelShapeEditor (the pictures, text boxes, shapes and
    /// charts: selected, moved, resized, rotated, deleted, their text typed) and the in-cell editor over it, the sheet tabs,
    /// the document's status and the zoom, on the workbook's view models; its file menu and document commands are MSWindow's. The spreadsheet's commands are
    /// bound here by 016's CommandsDispatcher (Translate among them), with this window as the host of the zoom and go-to
    /// dialogs, of the comment editor over the sheet view and of the formula bar's text box; the side bars that the
    /// commands open (SideBarsService, by their resource names in SpreadsheetResources) stand beside the workbook's area.
    /// Export to PDF asks where and the engine exports (past the locked-feature check); the print page's Print has the
    /// engine print.
    /// </summary>
    public partial class ExcelWindow : MSWindow
    {
        private readonly CommandsDispatcher dispatcher;
        private ExcelView excelView;
        /// <summary>The engine's viewer of the workbook shown, kept while the engine calls back through its delegates.</summary>
        private ExcelViewerBridge viewer;
        private FormulaBoxViewModel formulaBox;
        private static bool resourcesAdded;

        public ExcelWindow()
        {
            InitializeComponent();
            if (Application.Current != null && !resourcesAdded)
            {
                Application.Current.Resources.MergedDictionaries.Add(new SpreadsheetResources());
                resourcesAdded = true;
            }
            dispatcher = new CommandsDispatcher { Control = this };
            dispatcher.SetupCommandBindings(CommandBindings);
            GlobalControlEvents.SideBarOpen += OnSideBarOpen;
            GlobalControlEvents.ObjectSelected += OnObjectSelected;
            CommandBindings.Add(new CommandBinding(OfficeCommandsBase.ExportToPDF, ExportToPdfExecuted,
                (s, e) => e.CanExecute = ViewModel?.HasDocument == true && !HasRunningTask));
        }

        /// <summary>The formula bar's text box, which takes the focus to edit in the formula bar; null while the window shows none.</summary>
        internal UIElement FormulaBox { get; set; }

        internal void EnsureExcelControl()
        {
            if (excelView == null)
            {
                formulaBox = ViewModelsFactory.FormulaBoxViewModel;
                formulaBox.PropertyChanged += FormulaBox_PropertyChanged;
                FormulaBar.DataContext = InplaceEditor.DataContext = formulaBox;
                SheetTabs.DataContext = ViewModelsFactory.SheetsViewModel;
                ZoomBar.DataContext = ViewModelsFactory.ZoomViewModel;
                StatusArea.DataContext = ViewModelsFactory.DocumentViewModel;
                excelView = new ExcelView();
                ExcelLib.SetViewer(viewer = new ExcelViewerBridge(excelView, CommonServiceLocator.ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>()));
                ExcelHost.Content = excelView;
                // The shape editor (registered as the selection's ExcelShapeEditor when the window was built) works on the
                // sheet view's drawing objects through the engine's shapes editor of the active sheet.
                ShapeEditor.ExcelView = excelView;
                ShapeEditor.EditorViewModel = new ExcelShapeEditorViewModel(new SheetShapeEditor(ViewModelsFactory.ShapeFormatViewModel),
                    editCommandFactory: ViewModelsFactory.EditCommandFactory());
                SheetArea.Visibility = Visibility.Visible;
                FormulaBox = FormulaBar.FormulaBox;
                dispatcher.View = excelView;
            }
        }

        internal void ReleaseExcelControl()
        {
            if (excelView != null)
            {
                SheetArea.Visibility = Visibility.Collapsed;
                formulaBox.PropertyChanged -= FormulaBox_PropertyChanged;
                FormulaBox = null;
                dispatcher.View = null;
                ShapeEditor.EditorViewModel = null;
                ShapeEditor.ExcelView = null;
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

        /// <summary>When no drawing object stays selected (Escape, a deleted object), the sheet view takes the keys back.</summary>
        private void OnObjectSelected(object sender, IntEventArgs e)
        {
            if (e.Value == -1)
            {
                GlobalControlEvents.OnMainViewShouldTakeFocus(this, EventArgs.Empty);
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

        /// <summary>A side bar that SideBarsService opened stands beside the document.</summary>
        private void OnSideBarOpen(object sender, PropertyChangedEventArgs e)
        {
            if (TryFindResource(e.PropertyName) is SideBarBase sideBar)
            {
                ShowSideBar(sideBar);
            }
        }

        /// <summary>The side bar stands in the window's side-bar host, beside the workbook's area (added there the first time), expanded.</summary>
        public override void ShowSideBar(SideBarBase sideBar)
        {
            if (sideBar.Parent == null)
            {
                SideBarHost.Children.Add(sideBar);
            }
            sideBar.IsExpanded = true;
        }

        /// <summary>A PDF that the window opens goes to the conversion first (MSWindow asks it, and its lock), to a workbook.</summary>
        protected override bool ShouldConvertPdf()
        {
            return true;
        }

        protected override PDFExportFormat? GetConvertFromPDFFormat()
        {
            return PDFExportFormat.XLSX;
        }

        /// <summary>The zoom dialog, at the sheet's zoom; OK sets the zoom it shows.</summary>
        internal void ShowZoomUI(object sender, ExecutedRoutedEventArgs e)
        {
            var zoom = ViewModelsFactory.ZoomViewModel;
            var dialog = new ZoomDialog { Zoom = zoom.Zoom };
            if (DialogService.ShowDialog(dialog, this) == true && dialog.Zoom > 0)
            {
                zoom.Zoom = dialog.Zoom;
            }
            e.Handled = true;
        }

        /// <summary>The go-to dialog: the cell or range it names is selected.</summary>
        internal void ShowGotoUI(object sender, ExecutedRoutedEventArgs e)
        {
            DialogService.ShowDialog(new GotoDialog(), this);
            e.Handled = true;
        }

        #region Comments

        private static CellAddress ActiveCell => ExcelLib.ActiveRange?.ActiveCell;

        private static List<ThreadedCommentUI> ActiveCellComments => ExcelLib.GetThreadedComment(ActiveCell, false);

        /// <summary>A new comment on the active cell, typed in the comment editor beside it.</summary>
        internal void OnInsertComment(object sender, ExecutedRoutedEventArgs e)
        {
            excelView?.DoThreadedEditComment(ActiveCell, ActiveCellComments, false, true);
            e.Handled = true;
        }

        internal void CanInsertComment(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CanComment();

        /// <summary>The active cell's last comment is edited in the comment editor beside it.</summary>
        internal void OnEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            excelView?.DoThreadedEditComment(ActiveCell, ActiveCellComments, true, true);
            e.Handled = true;
        }

        internal void CanEditComment(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CanComment() && ActiveCellComments != null;

        internal void OnInsertOrEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            if (ActiveCellComments != null)
                OnEditComment(sender, e);
            else
                OnInsertComment(sender, e);
        }

        internal void CanInsertOrEditComment(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CanComment();

        /// <summary>A comment goes on the active cell while the sheet view shows a workbook that can be changed.</summary>
        private bool CanComment() =>
            excelView != null && ViewModelsFactory.DocumentViewModelOrNull?.CanModifyDocument == true && ExcelLib.CanSetComment();

        #endregion
    }
}

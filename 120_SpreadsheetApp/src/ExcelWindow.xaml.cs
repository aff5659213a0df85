using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ExcelLibInterop;
using MiraLor;
using Spreadsheet;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.Services;
using Spreadsheet.ViewModels;
using Spreadsheet.Views;

namespace SpreadsheetApp
{
    /// <summary>
    /// The spreadsheet's main window: it hosts 016's ExcelView while a workbook is open (EnsureExcelControl creates it,
    /// ReleaseExcelControl lets it go when the workbook closes); its file menu and document commands are MSWindow's.
    /// The spreadsheet's commands are bound here by 016's CommandsDispatcher, with this window as the host of the zoom
    /// and go-to dialogs and of the comment editor over the sheet view; the side bars that the commands open
    /// (SideBarsService, by their resource names in SpreadsheetResources) stand beside the document.
    /// </summary>
    public partial class ExcelWindow : MSWindow
    {
        private readonly CommandsDispatcher dispatcher;
        private ExcelView excelView;
        /// <summary>The engine's viewer of the workbook shown, kept while the engine calls back through its delegates.</summary>
        private ExcelViewerBridge viewer;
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
        }

        /// <summary>The formula bar's text box, which takes the focus to edit in the formula bar; null while the window shows none.</summary>
        internal UIElement FormulaBox { get; set; }

        internal void EnsureExcelControl()
        {
            if (excelView == null)
            {
                excelView = new ExcelView();
                ExcelLib.SetViewer(viewer = new ExcelViewerBridge(excelView, CommonServiceLocator.ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.IAppResourcesProvider>()));
                ExcelHost.Content = excelView;
                dispatcher.View = excelView;
            }
        }

        internal void ReleaseExcelControl()
        {
            if (excelView != null)
            {
                dispatcher.View = null;
                ExcelHost.Content = null;
                excelView.Dispose();
                excelView = null;
            }
        }

        /// <summary>A side bar that SideBarsService opened stands beside the document.</summary>
        private void OnSideBarOpen(object sender, PropertyChangedEventArgs e)
        {
            if (TryFindResource(e.PropertyName) is SideBarBase sideBar)
            {
                ShowSideBar(sideBar);
            }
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

using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using DocumentLibrary;
using ExcelLibInterop;
using MiraLor;
using MiraLor.Dialogs.Utils;
using QuareFen.Localization.Resources;
using Spreadsheet.Dialogs;
using Spreadsheet.Services;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The workbook's commands, as CommandsDispatcher routes them here: the view settings, charts, pictures and shapes,
    /// find and replace, protection, tables and pivot tables, outlines and subtotals, text import, the side bars and
    /// the developer's macro and restore commands. Each runs while the workbook can be changed and has the engine do
    /// it, after its dialog where it has one.
    /// </summary>
    public partial class DocumentViewModel
    {
        private bool hasDataIssues;

        /// <summary>A worksheet holds errors that the error checks report (the Data Issues command acts on them).</summary>
        public bool HasDataIssues
        {
            get => hasDataIssues;
            private set => Set(ref hasDataIssues, value, nameof(HasDataIssues));
        }

        /// <summary>Reads again whether the workbook has data issues.</summary>
        public void RefreshDataIssues()
        {
            HasDataIssues = ExcelLib.GetSheetsWithErrorChecks().Count > 0;
        }

        /// <summary>The defined name that refers to the address (absolute, with its sheet); empty when none does.</summary>
        public string GetNameForAddress(string address) => ExcelLib.GetNameForAddress(address);

        private static IExcelSettingsService Settings => ServiceLocator.Current.GetInstance<IExcelSettingsService>();

        private void Allow(CanExecuteRoutedEventArgs e, Func<bool> engineAllows)
        {
            if (CanModifyDocument && engineAllows())
            {
                e.CanExecute = true;
            }
        }

        private static void Run(ExecutedRoutedEventArgs e, Action engineCall)
        {
            engineCall();
            e.Handled = true;
        }

        private static SelectionViewModel Selection_ => ViewModelsFactory.SelectionViewModel;

        private static ExcelShapeEditorViewModel Shapes => Selection_?.ExcelShapeEditorViewModel;

        internal void CommonCanExecute(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #region View

        internal void DoToggleGridlinesVisibility(object sender, ExecutedRoutedEventArgs e) => Run(e, () => AreGridlinesVisible = !AreGridlinesVisible);

        internal void CanToggleGridlinesVisibility(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        internal void DoToggleHeadingsVisibility(object sender, ExecutedRoutedEventArgs e) => Run(e, () => AreHeadingsVisible = !AreHeadingsVisible);

        internal void CanToggleHeadingsVisibility(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>Freezes the rows above and the columns left of the active cell, or unfreezes them.</summary>
        internal void DoToggleFreeze(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.FreezePanes(!ExcelLib.ArePanesFrozen()));

        internal void CanToggleFreeze(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.GetActiveSheetType() != ESheetType.stDrawing);

        /// <summary>Asks the engine to stop the long operation that runs.</summary>
        internal void DoCancelOperation(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.SetOperationCancelled);

        internal void CanCancelOperation(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = IsInLongOperation;

        internal void ToggleRTLSheetOrientation(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.IsActiveSheetRtl = !ExcelLib.IsActiveSheetRtl);

        internal void CanToggleRTLSheetOrientation(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>Data that a validation rule refuses is circled, or the circles go.</summary>
        internal void DoDVCircles(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InvalidDataCircled = !ExcelLib.InvalidDataCircled);

        internal void CanDoDVCircles(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.GetDataValidations().Count > 0);

        /// <summary>The focus cell's row and column are highlighted on the sheet, in the focus cell colour, or not.</summary>
        internal void DoFocusCell(object sender, ExecutedRoutedEventArgs e)
        {
            var show = new ShowFocusCellSettings { Show = !(Settings.ShowFocusCell?.Show ?? false) };
            Settings.ShowFocusCell = show;
            ExcelLib.SetFocusCellHighlight(show.Show, Settings.FocusCellColor?.Color ?? 0);
            e.Handled = true;
        }

        internal void CanFocusCell(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #endregion

        #region Charts

        /// <summary>
        /// A chart type (the parameter) is inserted over the selection's data; with a chart selected, or without a
        /// type, the chart picker's model applies its selected type (changing the selected chart's type).
        /// </summary>
        internal void DoInsertChart(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ChartTypeDescription type && ExcelUIChartEditor.Instance?.hasChartSelection() != true)
                ExcelLib.InsertChart(type.ChartType, false);
            else
                ViewModelsFactory.ChartTypesViewModel.ApplyCommand.Execute(e.Parameter);
            e.Handled = true;
        }

        internal void DoInsertChartInNewSheet(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ChartTypeDescription type)
                ExcelLib.InsertChart(type.ChartType, true);
            else
                ViewModelsFactory.ChartTypesViewModel.ApplyCommandInNewSheet.Execute(e.Parameter);
            e.Handled = true;
        }

        /// <summary>The engine's default chart (a clustered column chart) of the selection's data.</summary>
        internal void DoInsertDefaultChart(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.InsertChart(ViewModelsFactory.ChartTypesViewModel.ChartTypes.First().ChartType, false));

        internal void IsInsertChartEnabled(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanInsertChart() && !ExcelLib.IsInvalidChartSelected);

        /// <summary>The chart format side bar, on the selected chart.</summary>
        internal void DoShowFormatChartSideBar(object sender, ExecutedRoutedEventArgs e) =>
            Run(e, () => SideBarsService.ShowSideBar("FormatChartSideBar", SideBarPosition.Right, ViewModelsFactory.ChartDataOptionsViewModel));

        internal void CanShowFormatChartSideBar(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelUIChartEditor.Instance?.hasChartSelection() == true);

        /// <summary>The selected chart's data range is edited in the chart format side bar.</summary>
        internal void DoShowChangeChartDataRange(object sender, ExecutedRoutedEventArgs e) => DoShowFormatChartSideBar(sender, e);

        internal void CanShowChangeChartDataRange(object sender, CanExecuteRoutedEventArgs e) => CanShowFormatChartSideBar(sender, e);

        internal void CanDoChartMacro(object sender, CanExecuteRoutedEventArgs e) => CanShowFormatChartSideBar(sender, e);

        #endregion

        #region Pictures and shapes

        /// <summary>A picture file that the user picks goes into the sheet at the active cell.</summary>
        internal void DoInsertPicture(object sender, ExecutedRoutedEventArgs e)
        {
            string path = PickPicture();
            if (path != null)
                ExcelLib.InsertPicture(path);
            e.Handled = true;
        }

        /// <summary>A picture found online (the online gallery) goes into the sheet at the active cell.</summary>
        internal void InsertOnlinePictures(object sender, ExecutedRoutedEventArgs e)
        {
            string path = PickOnlinePicture(out _);
            if (path != null)
                ExcelLib.InsertPicture(path);
            e.Handled = true;
        }

        internal void CanInsertPicture(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertShape);

        private static string PickPicture()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.emf;*.wmf;*.svg|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.emf;*.wmf;*.svg" };
            return dialog.ShowDialog(Application.Current?.MainWindow) == true ? dialog.FileName : null;
        }

        private static string PickOnlinePicture(out string mime)
        {
            var picture = OnlineImageSearch.OnlineGallery.ShowGallery(new[] { "image/jpg", "image/jpeg", "image/png", "image/bmp" }, ServiceLocator.Current.GetInstance<MiraLor.FileSystemIO.IFileSystem>(), true).FirstOrDefault();
            mime = picture?.MIME;
            return picture?.Path;
        }

        internal void SaveAsPicture(object sender, ExecutedRoutedEventArgs e) => Run(e, () => Shapes?.SaveAsPicture());

        internal void CanSaveSelectedAsImage(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Shapes?.CanSaveAsPicture == true;

        internal void SaveOriginalPicture(object sender, ExecutedRoutedEventArgs e) => Run(e, () => Shapes?.SaveOriginalPicture());

        internal void CanSaveSelectedImage(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = Shapes?.CanSaveOriginalPicture == true;

        /// <summary>The selected picture takes the picture of a file that the user picks.</summary>
        internal void ChangePictureFile(object sender, ExecutedRoutedEventArgs e)
        {
            string path = PickPicture();
            if (path != null)
                Shapes?.InsertPictureInSelectedShape(path);
            e.Handled = true;
        }

        internal void ChangePictureOnline(object sender, ExecutedRoutedEventArgs e)
        {
            string path = PickOnlinePicture(out string mime);
            if (path != null)
                Shapes?.InsertPictureInSelectedShape(path, mime);
            e.Handled = true;
        }

        internal void CanChangePicture(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => Shapes?.HasPictureInSelection() == true);

        /// <summary>The shape of the parameter is drawn on the sheet by the next drag (the shape editor takes over).</summary>
        internal void InsertShapeSelected(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is ShapeType shape)
                Selection_?.ExcelShapeEditor?.InsertShapeSelected(shape, LineEndType.LE_NONE, LineEndType.LE_NONE);
            e.Handled = true;
        }

        /// <summary>A text box goes into the sheet at the active cell, ready for its text.</summary>
        internal void InsertTextBoxSelected(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.InsertTextBox);

        internal void CanInsertShape(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertShape);

        internal void DoShowFormatShapeSideBar(object sender, ExecutedRoutedEventArgs e) =>
            Run(e, () => SideBarsService.ShowSideBar("FormatShapeSideBar", SideBarPosition.Right, ViewModelsFactory.ShapeFormatViewModel));

        internal void CanShowFormatShapeSideBar(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => Selection_?.CanFormatShape == true);

        /// <summary>A selected chart opens in its format side bar; another shape starts editing its text.</summary>
        internal void EditObject(object sender, ExecutedRoutedEventArgs e)
        {
            if (ExcelUIChartEditor.Instance?.hasChartSelection() == true)
                DoShowFormatChartSideBar(sender, e);
            else if (Shapes?.CanEditText == true)
                Shapes.StartTextEditing();
            e.Handled = true;
        }

        #endregion

        #region Find, go to, recalculate

        internal void DoFind(object sender, ExecutedRoutedEventArgs e) => ShowFindAndReplace(sender, e, false);

        internal void CanFind(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = loaded;

        internal void DoReplace(object sender, ExecutedRoutedEventArgs e) => ShowFindAndReplace(sender, e, true);

        internal void CanReplace(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>The find and replace dialog, at its Find or Replace tab, on the workbook's find model.</summary>
        private static void ShowFindAndReplace(object sender, ExecutedRoutedEventArgs e, bool replace)
        {
            if (!FindAndReplaceDialog.IsOpen)
            {
                var dialog = new FindAndReplaceDialog { DataContext = ViewModelsFactory.FindAndReplaceViewModel, Owner = Application.Current?.MainWindow };
                dialog.IsReplace = replace;
                dialog.Show();
            }
            e.Handled = true;
        }

        /// <summary>Selects the defined name (or address) that the name box sends (GotoTarget); an empty one (Escape) goes nowhere.</summary>
        internal void DoGotoName(object sender, ExecutedRoutedEventArgs e)
        {
            string target = GotoTarget(e.Parameter);
            Run(e, () =>
            {
                if (target.Length > 0)
                    ExcelLib.Goto(target);
            });
        }

        /// <summary>The name or address of a go-to: the name box (FormulaBar) sends it after "#do#" (typed, or picked from its list).</summary>
        internal static string GotoTarget(object parameter)
        {
            string text = parameter as string ?? string.Empty;
            return text.StartsWith("#do#", StringComparison.Ordinal) ? text.Substring("#do#".Length) : text;
        }

        internal void CanGotoName(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = loaded;

        internal void DoRecalculate(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.Recalculate(this));

        internal void CanRecalculate(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #endregion

        #region Protection

        /// <summary>The sheet is protected, with the password that the protection dialog takes (typed twice; it may be empty).</summary>
        internal void DoProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new SheetProtectionDialog();
            if (DialogService.ShowDialog(dialog, sender) == true)
            {
                ExcelLib.ProtectActiveSheet(dialog.UserPassword ?? string.Empty);
            }
            e.Handled = true;
        }

        internal void CanProtectSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => !ExcelLib.IsActiveSheetProtected());

        /// <summary>A sheet protected with a password asks for it; a wrong one leaves the sheet protected and says so.</summary>
        internal void DoUnProtectSheet(object sender, ExecutedRoutedEventArgs e)
        {
            string password = string.Empty;
            if (ExcelLib.IsActiveSheetPasswordProtected())
            {
                var dialog = new InputDialog { Title = InternationalStrings.SheetsApplicationName };
                if (DialogService.ShowDialog(dialog, sender) != true)
                {
                    e.Handled = true;
                    return;
                }
                password = dialog.UserInput;
            }
            if (!ExcelLib.UnprotectActiveSheet(password))
            {
                GaldeTix.Show(Application.Current?.MainWindow, OfficeSuite.Localization.Resources.OfficeStrings.ProtectionPreventsCellChange, InternationalStrings.SheetsApplicationName, GaldeTixButton.OK, GaldeTixImage.Error);
            }
            e.Handled = true;
        }

        internal void CanUnProtectSheet(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanUnProtectSheet);

        #endregion

        #region Tables, pivot tables, data validation, comments

        /// <summary>Whether the table that Insert Table makes takes its first row as its headers.</summary>
        public bool TableHasHeaders { get; set; } = true;

        /// <summary>The table dialog's range (the data around the selection, to begin with) becomes a table.</summary>
        internal void InsertTable(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelRange oldRange = ExcelLib.ActiveRange;
            ExcelLib.SelectCurrentRegion();
            TableHasHeaders = ExcelLib.SelectionHasHeaders();
            var dialog = new InsertTableDialog { DataContext = this, OldRange = oldRange };
            dialog.TableRange.Text = ExcelLib.ActiveRange.Address;
            DialogService.ShowDialog(dialog, sender, ok => ExcelLib.InsertTable(((InsertTableDialog)ok).TableRange.Text, TableHasHeaders));
            e.Handled = true;
        }

        internal void CanInsertTable(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertTable);

        /// <summary>A pivot table of the dialog's source data, in a new sheet or at the destination it names.</summary>
        internal void InsertPivotTable(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.SelectCurrentRegion();
            var dialog = new InsertPivotTableDialog();
            dialog.SourceData.Text = ExcelLib.ActiveRange.AbsoluteFullAddress;
            DialogService.ShowDialog(dialog, sender, ok =>
            {
                var pivot = (InsertPivotTableDialog)ok;
                ExcelLib.InsertPivotTable(pivot.SourceData.Text, pivot.PivotDestinationRange.IsEnabled ? pivot.PivotDestinationRange.Text : string.Empty, this);
            });
            e.Handled = true;
        }

        internal void CanInsertPivotTable(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanInsertTable);

        /// <summary>The table format side bar: the styles and options of the table under the selection, or a new one.</summary>
        internal void FormatTable(object sender, ExecutedRoutedEventArgs e) =>
            Run(e, () => SideBarsService.ShowSideBar("FormatTableSideBar", SideBarPosition.Right, ViewModelsFactory.FormatTableSideBarViewModel));

        /// <summary>The pivot table side bar: the fields of the pivot table under the active cell, in its areas, its name, source range, options and style.</summary>
        internal void DoShowPivotTableSidebar(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModelsFactory.PivotTableSideBarViewModel.UpdateFromModel();
            Run(e, () => SideBarsService.ShowSideBar("PivotTableSideBar", SideBarPosition.Right, ViewModelsFactory.PivotTableSideBarViewModel));
        }

        internal void CanShowPivotTableSidebar(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.IsActiveCellInPivotTable);

        /// <summary>The data validation side bar, listing the sheet's rules.</summary>
        internal void ShowDataValidations(object sender, ExecutedRoutedEventArgs e)
        {
            var validations = ViewModelsFactory.DataValidationsSideBarViewModel;
            SideBarsService.ShowSideBar(SelectionViewModel.DataValidationsSideBarName, SideBarPosition.Right, validations);
            validations.IsVisible = true;
            validations.UpdateFromModel();
            e.Handled = true;
        }

        /// <summary>The comments side bar, on the workbook's threaded comments: it shows the active sheet's threads.</summary>
        internal void DoShowCommentsSideBar()
        {
            ThreadedCommentsViewModel.CurrentThreadedCommentControl = ThreadedCommentsViewModel.EnsureSideBarControlForActiveSheet();
            SideBarsService.ShowSideBar("CommentsSideBar", SideBarPosition.Right, ThreadedCommentsViewModel);
        }

        #endregion

        #region Outline and subtotals

        internal void GroupRows(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.GroupSelection(true));

        internal void GroupColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.GroupSelection(false));

        /// <summary>Whole columns selected group as columns, anything else as rows.</summary>
        internal void DataGroup(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.GroupSelection(!ExcelLib.ActiveRange.IsEntireColumn));

        internal void CanGroup(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanGroupSelection);

        internal void UngroupRows(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.UngroupSelection(true));

        internal void UngroupColumns(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.UngroupSelection(false));

        internal void DataUngroup(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.UngroupSelection(!ExcelLib.ActiveRange.IsEntireColumn));

        internal void CanUngroup(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanUngroupSelection);

        internal void UngroupClearOutlines(object sender, ExecutedRoutedEventArgs e) => Run(e, ExcelLib.ClearOutlines);

        internal void CanUngroupClearOutlines(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasOutlines);

        internal void DataShowDetail(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ShowOutlineDetail(true));

        internal void CanOutlineShowDetails(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanShowOutlineDetail(true));

        internal void DataHideDetail(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ShowOutlineDetail(false));

        internal void CanOutlineHideDetails(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => ExcelLib.CanShowOutlineDetail(false));

        /// <summary>
        /// Subtotals of the selection's data: at each change of a column, a function over the columns chosen in the
        /// subtotal dialog; its Remove All button removes the subtotals instead.
        /// </summary>
        internal void DataSubTotal(object sender, ExecutedRoutedEventArgs e)
        {
            ExcelLib.SelectCurrentRegion();
            var model = new SubtotalsDialogViewModel();
            if (DialogService.ShowDialog(new SubtotalsDialog { DataContext = model }, sender) == true)
            {
                model.Apply();
            }
            e.Handled = true;
        }

        internal void CanDataSubTotal(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.CanSort);

        internal void DoDataRefreshExternalLinks(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RefreshExternalLinks(this));

        internal void CanDataRefreshExternalLinks(object sender, CanExecuteRoutedEventArgs e) => Allow(e, ExcelLib.HasExternalLinks);

        #endregion

        #region Import, translate

        /// <summary>
        /// A text file that the user picks is read with the separators and encoding of the import dialog, into a new
        /// sheet (Load) or at the cell that the destination dialog names (Load To).
        /// </summary>
        internal void DoImportTextData(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var file = new Microsoft.Win32.OpenFileDialog { Filter = "*.csv;*.txt;*.prn;*.tsv|*.csv;*.txt;*.prn;*.tsv" };
            if (file.ShowDialog(Application.Current?.MainWindow) != true)
                return;
            var options = new ExportTextDataViewModel();
            var dialog = new ImportTextDataDialog { DataContext = options };
            if (DialogService.ShowDialog(dialog, sender) != true)
                return;
            if (dialog.ImportWithOptions)
            {
                var destinationDialog = new ImportTextDataDestinationDialog();
                destinationDialog.DestinationRange.Text = ExcelLib.ActiveRange.Address;
                DialogService.ShowDialog(destinationDialog, sender, ok => ExcelLib.ImportTextFile(file.FileName, options.Result, ((ImportTextDataDestinationDialog)ok).DestinationRange.Text, this));
                return;
            }
            ExcelLib.ImportTextFile(file.FileName, options.Result, string.Empty, this);
        }

        internal void CanImportTextData(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>The translate dialog picks the languages; the workbook is then translated into a new one (a premium feature).</summary>
        internal async void DoTranslate(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var window = Application.Current?.MainWindow as MSWindow;
            var document = window?.ViewModel?.Document;
            if (document?.TranslationViewModel != null && new TranslateDialog(document.TranslationViewModel) { Owner = window }.ShowDialog() == true)
            {
                await TranslateUtils.TranslateWithDialog(document.TranslationViewModel, document.UserProvider, window);
            }
        }

        internal void CanTranslate(object sender, CanExecuteRoutedEventArgs e) =>
            e.CanExecute = (Application.Current?.MainWindow as MSWindow)?.ViewModel?.Document?.TranslationViewModel != null;

        #endregion

        #region Developer: macros, tests, restore

        /// <summary>The engine records the commands from now on into its macro, until recording stops.</summary>
        internal void DoRecordMacro(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RecordMacro(true));

        internal void DoStopRecordMacro(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.RecordMacro(false));

        internal void DoReplayMacro(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.ReplayMacro(this));

        /// <summary>The engine checks its data against the snapshot written at the macro's checkpoint (shown when it differs).</summary>
        internal void DoMacroDataCheckPoint(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.DataCheckPoint());

        internal void CanDoMacro(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        /// <summary>The testing button runs the test build's trigger (the command's parameter names it).</summary>
        internal void DoTestingButtonTrigger(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.TestingTrigger(e.Parameter as string ?? string.Empty));

        internal void CanDoTestingButtonTriggero(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = loaded;

        /// <summary>The developer's restore: the workbook goes back to the last saved session the engine recovers.</summary>
        internal void DeveloperRestore(object sender, ExecutedRoutedEventArgs e) => Run(e, () => ExcelLib.DeveloperRestore(this));

        internal void CanDeveloprRestore(object sender, CanExecuteRoutedEventArgs e) => Allow(e, () => true);

        #endregion
    }
}

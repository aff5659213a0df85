/*
 * Turns callbacks from the spreadsheet library into updates of the WPF user interface, by
 * overriding the members of Viewer. Most callbacks either redraw through excelView.UpdateDisplay,
 * raise a GlobalControlEvents notification, or push values into view models from
 * ViewModelsFactory. Many of them queue their work with Dispatcher.BeginInvoke, so that work runs
 * later on the UI thread, after the callback has returned. Several callbacks act only when the
 * sheet they are given is ExcelLib.ActiveSheet. The class keeps file state that the load and save
 * callbacks share: the path, the format code, the folder and name split done by
 * setCurrentFilename, and the HTML-table flag.
 */
using System;
using System.Text;
using ExcelLibInterop;
using System.Threading;
using System.Windows;
using Spreadsheet.Utils;
using System.Windows.Media.Imaging;
using Spreadsheet.Services;
using Spreadsheet.Views;
using MiraLor;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using MiraLor.ViewModels;
using QuareFen.Core.Contracts.Interfaces;

namespace Spreadsheet.EventSources
{
    class ExcelViewerBridge : Viewer
    {
        internal int selectedSheet = -1;
        internal bool modified;
        /// <summary>
        /// Path passed in by setPropsForLoadedFile or setPropsForSaveFile. It is handed back
        /// unchanged by getPropsForLoadedFile and getPropsForSaveFile.
        /// </summary>
        internal string fileName;
        /// <summary>
        /// Numeric file-format code from the most recent load, save or setLoadedFormat call.
        /// getPropsForSaveFile returns it.
        /// </summary>
        internal int format;
        internal bool m_allowSave;
        internal ExcelView excelView;
        readonly IAppResourcesProvider appResourcesProvider;
        /// <summary>
        /// Flag that the library sets through setLoadedHtmlTableWithExcelExt and reads back through
        /// isLoadedHtmlTableWithExcelExt. The bridge stores it and does nothing else with it.
        /// </summary>
        internal bool isHtmlFile = false;


        /// <summary>
        /// Folder part of the current file's path, ending with a separator, together with the file
        /// name in fname. setCurrentFilename fills both from a queued dispatcher action, so they
        /// hold the result of the last action that has completed.
        /// </summary>
        internal string fpath;
        internal string fname;


        internal ExcelViewerBridge(ExcelView view, IAppResourcesProvider appResourcesProvider)
        {
            excelView = view;
            this.appResourcesProvider = appResourcesProvider;
        }

        /// <summary>
        /// Keeps no value of its own. Reads and writes go straight to SheetsViewModel, so the
        /// selected sheet lives only in that view model.
        /// </summary>
        public override int SelectedSheet
        {
            get
            {
                return ViewModelsFactory.SheetsViewModel.SelectedSheet;
            }
            set
            {
                ViewModelsFactory.SheetsViewModel.ChangeSelectedSheet(value);
            }
        }

        public override void allowSave(bool allow)
        {
            m_allowSave = allow;
        }

        public override void analyticsLogAddName()
        {
            
        }

        public override void analyticsLogDeleteName()
        {
            
        }

        public override void analyticsLogFilterAction(bool addFilter)
        {
            
        }

        public override void analyticsLogOpenChart(int chartType)
        {
            
        }

        public override void analyticsLogModifyName()
        {
            
        }

        /// <summary>
        /// The conditional-format cache is cleared before the redraw, so rendering does not reuse
        /// results computed under the old rules. Nothing at all happens while ExcelLib.baseView is
        /// null.
        /// </summary>
        public override void cfRulesChanged()
        {
            if (ExcelLib.baseView != null)
            {
                ExcelLib.baseView.clearCFCache();
                excelView.UpdateDisplay(ExcelView.RenderReason.TableAndSelectionChanged);
                GlobalControlEvents.OnConditionalFormatsChanged(this, EventArgs.Empty);
            }
        }

        public override void chartInserted(int sheet, int chartIndex)
        {
            refreshTable(sheet);
        }

        /// <summary>
        /// The active-sheet test runs inside the queued action. It therefore compares against the
        /// sheet that is active when the action runs, not when the chart was removed.
        /// </summary>
        public override void chartRemoved(int sheet, int chartIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                if (sheet == ExcelLib.ActiveSheet)
                {
                    refreshTable(sheet);
                    GlobalControlEvents.OnObjectRemoved(this, chartIndex);
                }
            }
            ));
        }

        public override void closeSheet(int index)
        {
        }

        public override void commandDidExecute(int cmdType)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                       {
                           GlobalControlEvents.OnCommandDidExecute(this,cmdType);
                       }
          ));            
        }

        /// <summary>
        /// Raised synchronously on the calling thread, unlike most notifications here.
        /// </summary>
        public override void documentModified(int numExecutes)
        {
            GlobalControlEvents.OnDocumentModified(this, new DocumentModifiedEventArgs {numberOfOperations = numExecutes});   
        }

        public override string getLocalizedString(string key)
        {
            return appResourcesProvider.GetString(key);
        }

        /// <summary>
        /// Marshals only when the call comes from a thread other than the dispatcher's, and then at
        /// Background priority. On the UI thread the event is raised directly, so its handlers
        /// finish before this method returns.
        /// </summary>
        public override void reportError(string message, string title)
        {
            if (Thread.CurrentThread != Application.Current.Dispatcher.Thread)
            {
                Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate()
                {
                    GlobalControlEvents.OnExcelError(this, new ExcelErrorEventArgs()
                    {
                        Message =  message,
                        Title = title
                    });
                }
                    ));
            }
            else
                GlobalControlEvents.OnExcelError(this, new ExcelErrorEventArgs()
                {
                    Message = message,
                    Title = title
                });
        }

        public override void getPropsForLoadedFile(ref string path, ref string displayName)
        {
            path = fileName;
            displayName = ViewModelsFactory.MainModel.DocumentName;
        }

        /// <summary>
        /// setCurrentFilename only queues its update here. The values copied out are therefore
        /// those stored by an earlier completed update, not by the one this call queues.
        /// </summary>
        public override void getCurrentFileProps(ref string a_fpath, ref string a_fname)
        {
            setCurrentFilename();
            a_fpath = fpath;
            a_fname = fname;
        }

        /// <summary>
        /// Returns the stored format code and passes the stored path out by reference.
        /// </summary>
        public override int getPropsForSaveFile(ref string path)
        {
            path = fileName;
            return format;
        }

        public override void imageInserted(int sheet, int imgIndex)
        {
            refreshTable(sheet);
        }

        /// <summary>
        /// Redraws synchronously without checking the active sheet; UpdateDisplay receives the
        /// sheet index.
        /// </summary>
        public override void imagePositionChanged(int sheet, int imgIndex)
        {
            refreshTable(sheet);

            GlobalControlEvents.OnObjectPositionChanged(this, imgIndex);
        }

        public override void imageRemoved(int sheet, int imgIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                if (sheet == ExcelLib.ActiveSheet)
                {
                    refreshTable(sheet);
                    GlobalControlEvents.OnObjectRemoved(this, imgIndex);
                }
            }
            ));
        }

        /// <summary>
        /// The rotation is pushed to ExcelLib before the active-sheet check, so it is applied for
        /// inactive sheets too. Only the redraw and the event are limited to the active sheet.
        /// </summary>
        public override void imageRotationChanged(int sheet, int imgIndex, int angle)
        {
            ExcelLib.SetObjectRotation(imgIndex, angle);

            if (sheet == ExcelLib.ActiveSheet)
            {
                refreshTable(sheet);
                GlobalControlEvents.OnObjectRotatitionChanged(this, imgIndex);
            }
        }

        /// <summary>
        /// Deferred, so SheetsViewModel shows the new sheet only once the dispatcher runs the
        /// queued action.
        /// </summary>
        public override void insertSheet(int index, string name)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                ViewModelsFactory.SheetsViewModel.InsertSheet(index, name);
            }
            ));
        }
        public override bool centerActiveCell()
        {
            return ExcelLib.baseView.centerActiveCell();
        }

        /// <summary>
        /// The sheet argument is ignored; baseView acts on its own current selection.
        /// </summary>
        public override void makeSelectionVisible(int sheet)
        {
            ExcelLib.baseView.makeSelectionVisible();
        }

        public override void recalculateSelectionRect(int sheet)
        {
            excelView?.recalculateSelectionRect();
        }
        
        /// <summary>
        /// ApplicationIdle ranks below Normal in the dispatcher. The sheets-changed event therefore
        /// runs after any Normal-priority actions already queued, such as those from insertSheet.
        /// </summary>
        public override void recreateSheetsScrollBar()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(delegate ()
            {
                GlobalControlEvents.OnSheetsChanged(this, EventArgs.Empty);
            }
           ));            
        }

        /// <summary>
        /// Queued at ApplicationIdle like the sheet scroll bar. The active-sheet test is made when
        /// the queued action runs.
        /// </summary>
        public override void redrawChart(int sheet, int chartIndex)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(delegate ()
                {
                    if (sheet == ExcelLib.ActiveSheet)
                    {
                        excelView?.UpdateDisplay(sheet, ExcelView.RenderReason.DrawingObjectChanged);
                        GlobalControlEvents.OnSelectedObjectNeedsRedraw(this, new IntEventArgs(chartIndex));
                    }
                }   
            ));
        }

        /// <summary>
        /// The cell argument is ignored; the whole table is redrawn for the sheet.
        /// </summary>
        public override void redrawViewItem(int sheet, CellAddress cell)
        {
            excelView?.UpdateDisplay(sheet, ExcelView.RenderReason.TableAndSelectionChanged);
        }

        public override void refreshTable(int sheet)
        {
            excelView?.UpdateDisplay(sheet, ExcelView.RenderReason.TableAndSelectionChanged);
        }

        public override void renameSheet(int index, string name)
        {
        }

        /// <summary>
        /// Formula text is updated only for the active sheet; bRefreshUI is not read.
        /// </summary>
        public override void setBarFieldStringAndRefresh(int sheet, string txt, bool bRefreshUI)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                ViewModelsFactory.FormulaBoxViewModel.SetFormulaText(txt, false);
            }
        }

        /// <summary>
        /// Splits the current document's path into folder and name, on the UI thread at Background
        /// priority. If the path ends with the name, the name is cut off, so "C:\Docs\Book.xlsx"
        /// with "Book.xlsx" gives "C:\Docs\". Otherwise a separator is appended when missing,
        /// chosen in this order: " &gt; " if the path contains "&gt;", then "\\", then "/". For
        /// example, "Drive &gt; Shared" becomes "Drive &gt; Shared &gt; ", while "C:\Docs" becomes
        /// "C:\Docs\".
        /// </summary>
        private void setCurrentFilename()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(delegate()
            {
                // If the window's DataContext is not an OfficeWindowViewModel, or it has no
                // Document, fpath and fname keep their previous values.
                OfficeWindowViewModel windowModel = ((EldaNix.Current).MainWindow as FrameworkElement).DataContext as OfficeWindowViewModel;
                if (windowModel?.Document != null)
                {
                    fpath = windowModel.Document.CurrentFile.FilePath;
                    fname = windowModel.Document.CurrentFile.FileName;
                    // When either value is null or empty, both are stored as read, with no
                    // trimming or separator.
                    if (!string.IsNullOrEmpty(fpath) && !string.IsNullOrEmpty(fname))
                    {
                        if (fpath.EndsWith(fname))
                        {
                            fpath = fpath.Substring(0, fpath.Length - fname.Length);
                        }
                        else if (fpath.Contains(">"))
                        {
                            // The test is made on trimmed text, so "A > " already counts as ending
                            // in ">" and gets nothing appended.
                            if (!fpath.TrimEnd().EndsWith(">"))
                                fpath += " > ";
                        }
                        else if (fpath.Contains("\\"))
                        {
                            if (!fpath.TrimEnd().EndsWith("\\"))
                                fpath += "\\";
                        }
                        else if (fpath.Contains("/"))
                        {
                            if (!fpath.TrimEnd().EndsWith("/"))
                                fpath += "/";
                        }
                    }
                }
            }
                ));

        }

        /// <summary>
        /// Stores path and format, then publishes the format's file extension and raw type to
        /// MainModel. After that it queues the filename split; displayName, isNewFile and size are
        /// not used.
        /// </summary>
        public override void setPropsForLoadedFile(string path, string displayName, int fileFormat, bool isNewFile, int size)
        {
            fileName = path;
            format = fileFormat;
            ViewModelsFactory.MainModel.FileExtension = ExcelUtils.FileTypeToFileExt(fileFormat);
            ViewModelsFactory.MainModel.FileType = fileFormat;
            setCurrentFilename();
        }

        /// <summary>
        /// A no-op when the code is unchanged. Otherwise it updates the stored format and the
        /// extension, but not MainModel.FileType.
        /// </summary>
        public override void setLoadedFormat(int fileFormat)
        {
            if (format != fileFormat)
            {
                format = fileFormat;
                ViewModelsFactory.MainModel.FileExtension = ExcelUtils.FileTypeToFileExt(fileFormat);
            }
        }

        /// <summary>
        /// Always returns 0 after storing path and format and queuing the filename split.
        /// </summary>
        public override int setPropsForSaveFile(string path, int fileFormat)
        {
            fileName = path;
            format = fileFormat;
            setCurrentFilename();
            return 0;
        }

        /// <summary>
        /// For an inactive sheet, returns true without applying the selection. For the active
        /// sheet, it applies the selection, scrolls it into view, then notifies listeners, and
        /// returns baseView's result.
        /// </summary>
        public override bool setSelection(int sheet, TableSelection sel, bool refreshInlineEdit)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                bool retval = ExcelLib.baseView.setSelection(sel, true);
                ExcelLib.baseView.makeSelectionVisible();

                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));

                return retval;
            }

            return true;
        }

        public override void showHeaders(bool show)
        {
           ExcelLib.baseView.showHeaders(show);
        }

        public override void toggleCloseSheetVisibility(bool visible)
        {
          
        }

        /// <summary>
        /// While QuickTextToColumsViewModel reports a running command, the formula box is filled
        /// directly from the active cell's formula instead of raising a selection change.
        /// </summary>
        public override void updateBarFieldString(int sheet)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                if (!ViewModels.QuickTextToColumsViewModel.IsCommandExecuting)
                    GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, false));
                else
                    ViewModelsFactory.FormulaBoxViewModel.FormulaText = ExcelLib.GetCellFormulaValue(ExcelLib.ActiveRange.ActiveCell);
            }
        }

        public override void updateDrawingsPositions(int sheet)
        {
        }

        /// <summary>
        /// Runs only for the active sheet. The optional size recalculation comes first, then scroll
        /// and freeze, then selection, so the event and the redraw that follow see the recalculated
        /// state.
        /// </summary>
        public override void updateTablePropsAndRefresh(int sheet, bool recalcSheetSize)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                if (recalcSheetSize)
                    ExcelLib.baseView.recalculateSheetSize();

                ExcelLib.baseView.updateScrollAndFreeze();
                ExcelLib.baseView.recalculateSelection();

                GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
                excelView?.UpdateDisplay(sheet, ExcelView.RenderReason.TableAndSelectionChanged);
            }
        }

        public override void makeSelectionVisible(int sheet, TableSelection selection)
        {
            if (sheet == ExcelLib.ActiveSheet)
            {
                ExcelLib.baseView.makeSelectionVisible(selection);
            }
        }

        public override void makeShapesVisible(int sheet)
        {
            ExcelLib.baseView.makeShapesVisible();
        }
  

        public override void refreshButtons()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                GlobalControlEvents.OnUpdateButtons(this, EventArgs.Empty);
            }));
        }

        public override int showMessage(int messageIndex)
        {
           return MessageService.ShowMessage(messageIndex);
        }
 
        public override BitmapSource getResourceImage(string key)
        {
            return SheetsResources.LibImage(key);
        }

        /// <summary>
        /// A new PasswordProvider is created on every call.
        /// </summary>
        public override PasswordProviderBase getPasswordProvider()
        {
            return new PasswordProvider();
        }
              
        public override void addedDataValidation()
        {
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(true, true));
        }

        /// <summary>
        /// A count of zero shows the "didn't replace anything" message. Any other count is
        /// formatted into the replacements message; for example, 3 fills the string's placeholder
        /// with 3.
        /// </summary>
        public override void cellsReplaced(int sheet, int NumberOfReplacemnts)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                if (NumberOfReplacemnts == 0)
                {
                    GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.SheetsDidntReplaceAnything, QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                }
                else
                {
                    GaldeTix.Show(string.Format(OfficeSuite.Localization.Resources.OfficeStrings.SheetsNumberOfrReplacements, NumberOfReplacemnts), QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);
                }
            }
           ));            
        }

        /// <summary>
        /// The library receives the answer through res, not through a return value, and only after
        /// the queued dialog closes. An empty or null title falls back to the application name.
        /// </summary>
        public override void askQuestion(string message, string title, EQuestionButtons buttons, NBIntAsyncResult res)
        {
            if (string.IsNullOrEmpty(title))
                title = MiraLor.EldaNix.ApplicationName;

            // Stays at this default when buttons is none of the four mapped values.
            GaldeTixButton btn = new GaldeTixButton();
            switch (buttons)
            {
                case EQuestionButtons.YesNo:
                    btn = GaldeTixButton.YesNo;
                    break;
                case EQuestionButtons.YesNoCancel:
                    btn = GaldeTixButton.YesNoCancel;
                    break;
                // YesNoSkipNo has no matching button set here, so it is shown as YesNoCancel.
                // Likewise RetryCancel is shown as OkCancel.
                case EQuestionButtons.YesNoSkipNo:
                    btn = GaldeTixButton.YesNoCancel;
                    break;
                case EQuestionButtons.RetryCancel:
                    btn = GaldeTixButton.OkCancel;
                    break;
            }

            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
            {
                switch (GaldeTix.Show(message, title, btn))
                {
                    case GaldeTixResult.Cancel:
                        res.SetResult((int)EQuestionResult.Cancel);
                        break;
                    case GaldeTixResult.No:
                        res.SetResult((int)EQuestionResult.No);
                        break;
                    case GaldeTixResult.Yes:
                        res.SetResult((int)EQuestionResult.Yes);
                        break;
                    case GaldeTixResult.OK:
                        res.SetResult((int)EQuestionResult.Ok);
                        break;
                    case GaldeTixResult.No2:
                        res.SetResult((int)EQuestionResult.No2);
                        break;
                    // Any dialog result not listed above is reported as Cancel.
                    default:
                        res.SetResult((int)EQuestionResult.Cancel);
                        break;
                }
            }));
        }

        /// <summary>
        /// Shows the dialog on the UI thread, then reports the view model's CancelChanges through
        /// res once DialogService.ShowDialog returns.
        /// </summary>
        public override void showValidationError(int errorType, string title, string message, string failed_text, NBBoolAsyncResult res)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                ValidationErrorDialogViewModel vm = new ValidationErrorDialogViewModel(errorType, title, message, failed_text);
                DialogService.ShowDialog(new ValidationErrorDialog() { DataContext = vm });
                res.SetResult(vm.CancelChanges);
                // because in this dialog we can change the name we should update the ui also
                ViewModelsFactory.DocumentViewModel.UpdateEditing();
            }));
        }

        public override void structuredTableChanged(int sheet, int table_index)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                GlobalControlEvents.OnStructuredTableChanged(this, new IntEventArgs(table_index));
            }));
        }

        public override void activeSheetTabColorChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                GlobalControlEvents.OnActiveSheetColorChanged(this, EventArgs.Empty);
            }));
        }

        public override bool isLoadedHtmlTableWithExcelExt()
        {
            return this.isHtmlFile;
        }

        public override void setLoadedHtmlTableWithExcelExt(bool val)
        {
            this.isHtmlFile = val;
        }

        public override void activeSheetProtectionChanged()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                GlobalControlEvents.OnActiveSheetProtectionChanged(this, EventArgs.Empty);
            }));
        }

        public override void analyticsLogDocLoadedProps(LoadedDocumentData data)
        {
        }

        public override void analyticsLogInsertPivotTable()
        {
        }

        /// <summary>
        /// Always queued, even when called on the UI thread, so the task never runs inline before
        /// this method returns.
        /// </summary>
        public override void executeOnMainThread(MainThreadTask task)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                task.Run();
            }));
        }

        /// <summary>
        /// Closes an unclosed call before execution, so "=SUM(A1:A3" becomes "=SUM(A1:A3)". A null
        /// or empty formula is passed on as given.
        /// </summary>
        public override void setAutoSumFormula(string formula)
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
            {
                if (!string.IsNullOrEmpty(formula) && !formula.EndsWith(")"))
                {
                    formula += ")";
                }
                ExcelApp.ExcelCommands.InsertAutoSumFunction.Execute(formula, null);
            }));
        }
    }
}

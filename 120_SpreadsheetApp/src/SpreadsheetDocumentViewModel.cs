/*
 * Adapts a shared spreadsheet model, taken from ViewModelsFactory.MainModel, to the document
 * lifecycle of OfficeDocumentViewModel. New, open, recover, save, copy, PDF export, protection and
 * file-info calls are forwarded to that model, to the ExcelWindow hosting the grid control, or to
 * the static ExcelLib interop. The model's PropertyChanged and DocumentLoaded events feed
 * IsModified and HasProtection back into this view model. Activate and Deactivate switch the
 * instance between live and dormant: while dormant its listeners are detached and Close leaves the
 * model and control alone, and reactivating starts a fresh document in TempDir.
 */
using DocumentLibrary;
using MiraLor;
using MiraLor.Banderols;
using MiraLor.Banderols.UI;
using MiraLor.Banderols.UI.PossibleDataLossBanderol;
using MiraLor.ResourceManagement.ControlWrappers;
using MiraLor.ViewModels;
using Spreadsheet.EventSources;
using Spreadsheet.LibAsyncs;
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Action = System.Action;
using MsOrientation = ExcelLibInterop.Orientation;

namespace SpreadsheetApp
{
    public class SpreadsheetDocumentViewModel : OfficeDocumentViewModel
    {
        /// <summary>
        /// Captured once in the constructor; every later call in this class goes to this same
        /// shared model instance.
        /// </summary>
        Spreadsheet.ViewModels.ExcelViewModel excelModel 
        {
            get;
        }
        /// <summary>
        /// Guards AttachListeners and DetachListeners so the constructor and Activate never
        /// subscribe the handlers twice, and each model event reaches a handler once.
        /// </summary>
        bool attached;
        /// <summary>
        /// Starts true because the constructor attaches listeners immediately; Deactivate and
        /// Activate flip it.
        /// </summary>
        bool active = true;
        public SpreadsheetDocumentViewModel(DocumentViewModelDependencies documentViewModelParams) : base(documentViewModelParams)
        {
            excelModel = ViewModelsFactory.MainModel; 
            AttachListeners();
        }

        internal void Activate()
        {
            if (!active)
            {
                active = true;
                AttachListeners();
                // Only on the way back from a deactivated state, and only with a current file and
                // a temp folder, is the document closed and replaced by a new blank one in
                // TempDir; calling Activate while already active does nothing.
                if (CurrentFile != null && !string.IsNullOrEmpty(TempDir))
                {
                    Close();
                    if (!string.IsNullOrEmpty(TempDir))
                    {
                        New(TempDir);
                    }
                }
            }
        }

        internal void Deactivate()
        {
            // Once false, Close skips releasing the control and closing the file until Activate
            // sets it back to true.
            active = false;
            DetachListeners();
        }

        protected override void Close()
        {
            if (active)
            {
                if (Application.Current.MainWindow is ExcelWindow excelWindow) 
                {
                    // The control is released before the model closes its file; when the main
                    // window is not an ExcelWindow, only the file is closed.
                    excelWindow.ReleaseExcelControl(); 
                }

                excelModel.CloseFile(false);
            }
        }

        internal void Shutdown()
        {
            excelModel.Shutdown();
        }

        protected override Task New(string tempFolder)
        {
            // The grid control is ensured synchronously on the caller's thread, while clearing
            // IsModified and resetting the model is queued on the dispatcher at Normal priority;
            // the returned task completes when that queued delegate has run, and the new document
            // gets an empty name and the given temp folder.
            if (Application.Current.MainWindow is ExcelWindow excelWindow) 
            {
                excelWindow.EnsureExcelControl();
            }

            return Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
            {
                IsModified = false;

                excelModel.New(string.Empty, tempFolder);
            })).Task;
        }

        protected override Task<string> OpenAsync(
            string filepath, string tempDir)
        {
            if (Application.Current.MainWindow is ExcelWindow excelWindow) 
            {
                excelWindow.EnsureExcelControl();
            }
            // A null CurrentFile leaves the name null here, but the Open call below reads
            // CurrentFile.FileName directly, so a current file must be set before opening.
            excelModel.DocumentName = CurrentFile?.FileName;

            //putting this here since we need the current extension
            PossibleDataLossBanderolSettngs set = new PossibleDataLossBanderolSettngs();
            // The extension match is ordinal and case-sensitive: book.csv shows the data-loss
            // banner and BOOK.CSV does not. The banner is also skipped when the settings report it
            // disabled.
            if (Path.GetExtension(filepath).Equals(".csv") && !set.IsDisabled)
            {
                // When the main window is not an MSWindow the manager is null; the banner object
                // is still built but AddBanderol is skipped.
                IBanderolsViewModel banderolsMgr = (Application.Current.MainWindow as MSWindow)?.ViewModel.BanderolsViewModel; 
                PossibleDataLossBanderolViewModel banderol = new PossibleDataLossBanderolViewModel(banderolsMgr);
                banderolsMgr?.AddBanderol(banderol); 
            }

            // A backslash is appended to the temp folder, so C:\Temp\abc is passed as
            // C:\Temp\abc\; the returned string task comes straight from the model.
            return excelModel.Open(filepath, CurrentFile.FileName, $"{tempDir}\\");
        }

        protected override Task<string> SaveAsAsync(
            string filepath, string fileType, string selectedSaveExtensionKey)
        {
            return excelModel.SaveAs(filepath, CurrentFile.FileName, fileType, selectedSaveExtensionKey);
        }

        protected override Task RecoverAsync(string filepath, string tempDir)
        {
            // The continuation queues EnsureExcelControl on the UI dispatcher because it may run
            // on a pool thread. It then calls GetResult on the finished recover task, so a failure
            // from Recover is rethrown and faults the returned task instead of being lost.
            return excelModel.Recover(filepath, tempDir).ContinueWith(task =>
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {

                    if (Application.Current.MainWindow is ExcelWindow excelWindow) 
                    {
                        excelWindow.EnsureExcelControl(); 
                    }
                }));
                task.GetAwaiter().GetResult();
            });
        }
        public override void ProtectDocument(string password)
        {
            // The base update runs first; HasProtection is reread from the library only if
            // SetPassword reports success, so a failed set leaves the flag as the base left it.
            base.ProtectDocument(password);

            if (ExcelLibInterop.ExcelLib.SetPassword(password))
            {
                HasProtection = ExcelLibInterop.ExcelLib.IsPasswordProtected();
            }
        }
        
        public override bool RemoveProtection(string password)
        {
            // The base is told about the removal only after the library accepts the password; a
            // wrong password changes nothing and returns false.
            bool isPassOk = ExcelLibInterop.ExcelLib.RemovePassword(password);

            if (isPassOk)
            {
                HasProtection = ExcelLibInterop.ExcelLib.IsPasswordProtected();
                base.RemoveProtection(password);
            }

            return isPassOk;
        }

        private string FormatDate(DateTime? date)
        {
            // "g" is the current culture's short date plus short time; a null date yields the same
            // "..." placeholder used for unknown dates.
            return date?.ToString("g") ?? "...";
        }

        /// <summary>
        /// Appends four rows in fixed order: size, a blank spacer, last modified and created.
        /// </summary>
        public override void LoadDocumentProperties(BindingList<FileMenuInfoPropertyViewModel> properties)
        {
            FileInfo localFileInfo = null;

            // An empty path, a file that does not exist, or any exception from FileInfo all leave
            // localFileInfo null, which selects the not-saved-yet rows below.
            try
            {
                if (!string.IsNullOrEmpty(LocalFilePath))
                {
                    localFileInfo = new FileInfo(LocalFilePath);
                    if (!localFileInfo.Exists)
                        localFileInfo = null;
                }
            }
            catch { }

            if (localFileInfo == null)
            {
                properties.Add(new FileMenuInfoPropertyViewModel
                {
                    PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                        "miFileMenuInfoSize"),
                    PropertyValue = OfficeSuite.Localization.LocalizersRegistry.Localize(
                        "miFileMenuInfoNotSavedYet"),
                });
                properties.Add(new FileMenuInfoPropertyViewModel
                {
                    PropertyName = " ",
                    PropertyValue = " "
                });
                properties.Add(new FileMenuInfoPropertyViewModel
                {
                    PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                        "miFileMenuInfoLastModified"),
                    PropertyValue = "..."
                });
                properties.Add(new FileMenuInfoPropertyViewModel
                {
                    PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                        "miFileMenuInfoCreated"),
                    PropertyValue = "..."
                });
                return;
            }

            // Dates reported by the library win; the file system's write and creation times are
            // used only when the library returns null.
            string lastModified = localFileInfo != null ?
                FormatDate(ExcelLibInterop.ExcelLib.GetLastModifiedDate() ?? localFileInfo?.LastWriteTime) :
                "...";
            string created = localFileInfo != null ?
                FormatDate(ExcelLibInterop.ExcelLib.GetCreationDate() ?? localFileInfo?.CreationTime) :
                "...";

            // Size is the length of the file on disk, not a value reported by the library.
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                    "miFileMenuInfoSize"),
                PropertyValue = localFileInfo.Length.ToKBytesString(1),
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = " ",
                PropertyValue = " "
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                    "miFileMenuInfoLastModified"),
                PropertyValue = lastModified
            });
            properties.Add(new FileMenuInfoPropertyViewModel
            {
                PropertyName = OfficeSuite.Localization.LocalizersRegistry.Localize(
                    "miFileMenuInfoCreated"),
                PropertyValue = created
            });
        }

        /// <summary>
        /// Protection state is reread from the library each time the model finishes loading a
        /// document.
        /// </summary>
        private void ExcelModel_DocumentLoaded(object sender, EventArgs e)
        {
            HasProtection = ExcelLibInterop.ExcelLib.IsPasswordProtected();
        }

        private void ExcelModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsModified follows the model only while a file is current; changes to other
            // properties, and changes made with no current file, are ignored.
            if (e.PropertyName == "Modified" && HasCurrentFile)
            {
                IsModified = excelModel.Modified;
            }
        }

        private void AttachListeners()
        {
            if (!attached)
            {
                excelModel.PropertyChanged += ExcelModel_PropertyChanged;
                excelModel.DocumentLoaded += ExcelModel_DocumentLoaded;
                attached = true;
            }
        }

        private void DetachListeners()
        {
            if (attached)
            {
                excelModel.PropertyChanged -= ExcelModel_PropertyChanged;
                excelModel.DocumentLoaded -= ExcelModel_DocumentLoaded;
                attached = false;
            }
        }

        protected override Task ExportToPdfAsync(string filepath)
        {
            return ExportToPdfAsync(filepath, null);
        }

        protected override Task ExportToPdfAsync(string filepath, object parameter)
        {
            // The page setup object is shared through the factory and changed in place, so the
            // values set below stay on it after the export.
            var pagesetupOptions = (EldaNix.Current.Factory as ExcelFactoryCreator).PagesetupOptions;

            if (pagesetupOptions.SheetsToPrint == null)
            {
                pagesetupOptions.SheetsToPrint = new List<bool>();
            }

            // Defaults apply only if either paper dimension is missing. Both pairs go into the
            // same fields, so the unit setting picks the page size, 8.5 by 11 for inch users and
            // 8.27 by 11.69 otherwise, and orientation is forced to portrait only in this case.
            if (pagesetupOptions.PageSetup.PaperHeight == null ||
                pagesetupOptions.PageSetup.PaperWidth == null)
            {
                if (MeasureUnitsManager.CurrentUserMeasureUnit == UnitType.Inch)
                {
                    pagesetupOptions.PageSetup.PaperWidth = 8.5;
                    pagesetupOptions.PageSetup.PaperHeight = 11;
                }
                else
                {
                    pagesetupOptions.PageSetup.PaperWidth = 8.27;
                    pagesetupOptions.PageSetup.PaperHeight = 11.69;
                }
                pagesetupOptions.PageSetup.Orientation = MsOrientation.msoPortrait;
            }

            // Print ranges are reset to empty, and the gridline and heading flags are copied from
            // the current view, on every export.
            pagesetupOptions.PrintRanges = new List<Tuple<int, int>>();
            pagesetupOptions.PrintOptions.PrintGridlines = ViewModelsFactory.DocumentViewModel.AreGridlinesVisible;
            pagesetupOptions.PrintOptions.IsGridlinesSet = ViewModelsFactory.DocumentViewModel.AreGridlinesVisible;
            pagesetupOptions.PrintOptions.PrintHeadings = ViewModelsFactory.DocumentViewModel.AreHeadingsVisible;
            pagesetupOptions.IsExporting = true;

            pagesetupOptions.SheetsToPrint.Clear();

            // The list gets one leading true and then one entry per sheet, true when the sheet is
            // visible; with three sheets and the second hidden it becomes true, true, false, true.
            pagesetupOptions.SheetsToPrint.Add(true);
            for (int i = 0; i < ViewModelsFactory.SheetsViewModel.AllSheetNames.Count; i++)
                pagesetupOptions.SheetsToPrint.Add(!ExcelLibInterop.ExcelLib.IsSheetHidden(i));

            // Any open preview session is ended before a new one is begun and given the options,
            // so each export starts from a fresh session.
            ExcelLibInterop.ExcelLib.EndPrintPreviewSession();
            ExcelLibInterop.ExcelLib.BeginPrintPreviewSession();
            ExcelLibInterop.ExcelLib.SetPreviewOptions(pagesetupOptions);

            var callback = new AsyncTaskCallbackPrinting(
                new Spreadsheet.ProgressTrackers.PrintProgressTrackerWithDialog(
                    OfficeSuite.Localization.LocalizersRegistry.Localize("ExportCollapsed_Header")));
            ExcelLibInterop.ExcelLib.ExportToPDFFile(filepath, pagesetupOptions, callback);

            // The returned task is the one exposed by the callback's completion source, so callers
            // wait on the callback rather than on ExportToPDFFile returning.
            return callback.taskCompletionSource.Task;
        }

        public override string CurrentAuthor 
        {
            // The base author is set first, then the library's current user.
            set
            {
                base.CurrentAuthor = value;
                ExcelLibInterop.ExcelLib.setCurrentUser(value);
            }
        }

        /// <summary>
        /// No copy is kept here; reads and writes go straight to the library's author list.
        /// </summary>
        public override List<string> DocumentAuthors
        {
            get
            {
                return ExcelLibInterop.ExcelLib.getAuthors(); 
            }
            set
            {
                ExcelLibInterop.ExcelLib.setAuthors(value); 
            }
        }

        protected override Task<string> OpenTemplateAsync(string filePath, string tempDir)
        {
            return OpenAsync(filePath, tempDir);
        }

        /// <summary>
        /// Composite format with one slot, {0}, for the name of a new document.
        /// </summary>
        protected override string NewFileFormat => "New Spreadsheet {0}.xlsx";

        protected override Task SaveCopyCoreAsync(string fileName, string fileType)
        {
            return excelModel.SaveCopyAsync(fileName, fileType);
        }

        public Spreadsheet.ViewModels.DocumentViewModel Workbook => ViewModelsFactory.DocumentViewModel;
    }
}

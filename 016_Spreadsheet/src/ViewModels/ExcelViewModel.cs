using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The workbook in the spreadsheet engine: creates, opens, recovers, saves and closes it through ExcelLib, and
    /// tells its document when the engine has loaded it and when its modified state changes.
    /// </summary>
    public partial class ExcelViewModel : INotifyPropertyChanged
    {
        private bool modified;
        private bool loaded;

        public ExcelViewModel()
        {
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
            GlobalControlEvents.DocumentModified += OnDocumentModified;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The auto filter whose popup is open (the sheet view sets it when it opens the popup).</summary>
        public Dialogs.SingleFilterViewModel SingleFilterViewModel { get; set; }

        /// <summary>The threads of the comments side bar, while it is open.</summary>
        public OfficeSuite.Wpf.Controls.Comments.BaseClasses.ThreadedCommentsViewModel ThreadedCommentsVM { get; set; }

        /// <summary>Raised when the engine has loaded the content of all sheets.</summary>
        public event EventHandler DocumentLoaded;

        public string DocumentName { get; set; }

        /// <summary>The engine's file type of the open workbook (ExcelUtils' numbering: 3 is .xlsx); 0 when unknown.</summary>
        public int FileType { get; set; }

        /// <summary>".xlsx", ".csv", …: the extension of FileType; empty when it is unknown. Setting it sets FileType.</summary>
        public string FileExtension
        {
            get => ExcelUtils.FileTypeToFileExt(FileType);
            set => FileType = ExcelUtils.FileExtToFileType(value);
        }

        public bool Modified
        {
            get => modified;
            private set
            {
                if (modified != value)
                {
                    modified = value;
                    OnPropertyChanged(nameof(Modified));
                }
            }
        }

        /// <summary>Commands run only on a loaded workbook.</summary>
        public bool CanExecuteCommands() => loaded;

        public void New(string filePath, string tempFolder)
        {
            FileType = ExcelUtils.FileExtToFileType(".xlsx");
            ExcelLib.NewDocument(tempFolder);
        }

        /// <summary>Answers the extension of the file type that the engine found in the file, which may differ from its name's.</summary>
        public Task<string> Open(string filePath, string fileName, string tempDir)
        {
            DocumentName = fileName;
            FileType = ExcelLib.OpenDocument(filePath, tempDir);
            return Task.FromResult(FileExtension);
        }

        public Task Recover(string filePath, string tempDir)
        {
            FileType = ExcelLib.OpenDocument(filePath, tempDir);
            return Task.CompletedTask;
        }

        /// <summary>Saves under the type of fileType's extension, or the workbook's own when that is unknown.</summary>
        public Task<string> SaveAs(string filePath, string fileName, string fileType, string selectedSaveExtensionKey)
        {
            FileType = TypeOf(fileType);
            ExcelLib.SaveDocument(filePath, FileType);
            DocumentName = fileName;
            ExcelLib.ClearModified();
            Modified = false;
            return Task.FromResult(FileExtension);
        }

        /// <summary>Writes a copy; the open workbook keeps its file, type and modified state.</summary>
        public Task SaveCopyAsync(string fileName, string fileType)
        {
            ExcelLib.SaveDocument(fileName, TypeOf(fileType));
            return Task.CompletedTask;
        }

        public void CloseFile(bool save)
        {
            ExcelLib.CloseDocument(save);
            loaded = false;
            Modified = false;
        }

        public void Shutdown()
        {
            GlobalControlEvents.DocumentLoaded -= OnDocumentLoaded;
            GlobalControlEvents.DocumentModified -= OnDocumentModified;
            ExcelLib.Shutdown();
        }

        /// <summary>The engine's type of an extension given with or without its dot ("xlsx", ".CSV"); the workbook's own for an unknown one.</summary>
        private int TypeOf(string fileType)
        {
            int type = ExcelUtils.FileExtToFileType("." + (fileType ?? string.Empty).TrimStart('.').ToLowerInvariant());
            return type != 0 ? type : FileType;
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            loaded = true;
            Modified = ExcelLib.IsModified();
            DocumentLoaded?.Invoke(this, EventArgs.Empty);
        }

        private void OnDocumentModified(object sender, DocumentModifiedEventArgs e)
        {
            Modified = ExcelLib.IsModified();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

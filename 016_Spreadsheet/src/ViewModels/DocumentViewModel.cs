using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ExcelLibInterop;
using MiraLor.AppMode;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The open workbook's view: its sheets, selection, formula box, zoom, undo list and page setup (the view models that the commands
    /// reach through it), and the view settings that the engine keeps, whether the grid lines and the row and column
    /// headings show (a PDF export follows them). It is also the engine's receiver of its long operations and their progress, which the status bar shows (StatusText,
    /// OperationDescription, OperationProgress in percent), and it loads the workbook's theme colours when it is loaded.
    /// </summary>
    public partial class DocumentViewModel : INotifyPropertyChanged, AsyncTaskCallback, ProgressBar
    {
        private string statusText = OfficeStrings.ReadyStatusText;
        private string operationDescription;
        private double operationProgress;
        private bool isInLongOperation;
        private bool loaded;
        private readonly IApplicationMode applicationMode;

        public DocumentViewModel(IApplicationMode applicationMode)
        {
            this.applicationMode = applicationMode;
            Selection = new SelectionViewModel(Theme);
            GlobalControlEvents.DocumentLoaded += OnDocumentLoaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ThemeViewModel Theme { get; } = new ThemeViewModel();

        public string StatusText
        {
            get => statusText;
            set => Set(ref statusText, value, nameof(StatusText));
        }

        public string OperationDescription
        {
            get => operationDescription;
            set => Set(ref operationDescription, value, nameof(OperationDescription));
        }

        public double OperationProgress
        {
            get => operationProgress;
            set => Set(ref operationProgress, value, nameof(OperationProgress));
        }

        /// <summary>True from the start of an engine's long operation to its end; commands wait for it.</summary>
        public bool IsInLongOperation
        {
            get => isInLongOperation;
            set => Set(ref isInLongOperation, value, nameof(IsInLongOperation));
        }

        /// <summary>
        /// Editing is open: the application's view mode (a free user's view-only documents, a read-only document) is off.
        /// </summary>
        public bool IsViewerModeDisabled => !applicationMode.ViewMode.IsViewMode;

        /// <summary>A workbook is loaded and no long operation of the engine runs.</summary>
        public bool CanModifyDocument => loaded && !IsInLongOperation;

        /// <summary>The engine's operation that held editing (a formula's or a validation's check) ended: editing is open again.</summary>
        public void UpdateEditing()
        {
            IsInLongOperation = false;
            OnPropertyChanged(nameof(CanModifyDocument));
        }

        public SheetsViewModel SheetsViewModel { get; } = new SheetsViewModel();

        public SelectionViewModel Selection { get; }

        public FormulaBoxViewModel FormulaBoxViewModel { get; } = new FormulaBoxViewModel();

        public ZoomViewModel ZoomViewModel { get; } = new ZoomViewModel();

        public UndoRedoViewModel UndoRedoViewModel { get; } = new UndoRedoViewModel();

        public PageSetupPropertiesViewModel PageSetupPropertiesViewModel { get; } = new PageSetupPropertiesViewModel();

        public bool AreGridlinesVisible
        {
            get => ExcelLib.GridlinesVisible;
            set
            {
                if (ExcelLib.GridlinesVisible != value)
                {
                    ExcelLib.GridlinesVisible = value;
                    OnPropertyChanged(nameof(AreGridlinesVisible));
                }
            }
        }

        public bool AreHeadingsVisible
        {
            get => ExcelLib.HeadingsVisible;
            set
            {
                if (ExcelLib.HeadingsVisible != value)
                {
                    ExcelLib.HeadingsVisible = value;
                    OnPropertyChanged(nameof(AreHeadingsVisible));
                }
            }
        }

        bool AsyncTaskCallback.Start()
        {
            IsInLongOperation = true;
            return true;
        }

        ProgressBar AsyncTaskCallback.Progress() => this;

        /// <summary>No caller reads an error of the operations handed to the document.</summary>
        void AsyncTaskCallback.SetError(int error)
        {
        }

        /// <summary>Called on the engine's thread: the status is reset on the UI thread, and the commands asked again.</summary>
        void AsyncTaskCallback.End(bool result)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsInLongOperation = false;
                StatusText = OfficeStrings.ReadyStatusText;
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        bool ProgressBar.Start(string descr)
        {
            OperationDescription = descr;
            OperationProgress = 0;
            return false;
        }

        bool ProgressBar.SetDescription(string descr)
        {
            OperationDescription = descr;
            return false;
        }

        /// <summary>The engine reports a fraction.</summary>
        bool ProgressBar.Progress(double val)
        {
            OperationProgress = val * 100;
            return false;
        }

        bool ProgressBar.ChangeState(bool indetermined)
        {
            return false;
        }

        void ProgressBar.End()
        {
            OperationDescription = null;
            OperationProgress = 0;
        }

        /// <summary>Where the cells begin in the sheet's view, right of the row headings: the in-cell editor grows no further left.</summary>
        public double LeftConstraint => ExcelLib.GetHeadingsSize().Width;

        /// <summary>
        /// After a sheet came in from another workbook: when the workbook now has external links, the window's banderol
        /// offers to refresh them.
        /// </summary>
        public void ShowRefreshExternalLinksBanderolIfNeeded()
        {
            if (ExcelLib.HasExternalLinks() && (Application.Current.MainWindow?.DataContext as MiraLor.ViewModels.OfficeWindowViewModel)?.BanderolsViewModel is MiraLor.Banderols.UI.IBanderolsViewModel banderols)
            {
                banderols.AddBanderol(new MiraLor.Banderols.UI.ExternalLinksBanderol.ExternalLinksBanderolViewModel { UpdateExternalLinks = ExcelApp.ExcelCommands.DataRefreshExternalLinks });
            }
        }

        private void OnDocumentLoaded(object sender, EventArgs e)
        {
            loaded = true;
            Theme.LoadThemeColors();
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

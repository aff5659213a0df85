using System.ComponentModel;
using ExcelLibInterop;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The open workbook's view: its sheets, selection, formula box, zoom and undo list (the view models that the commands
    /// reach through it), and the view settings that the engine keeps, whether the grid lines and the row and column headings show (a PDF export follows them).
    /// </summary>
    public class DocumentViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public SheetsViewModel SheetsViewModel { get; } = new SheetsViewModel();

        public SelectionViewModel Selection { get; } = new SelectionViewModel();

        public FormulaBoxViewModel FormulaBoxViewModel { get; } = new FormulaBoxViewModel();

        public ZoomViewModel ZoomViewModel { get; } = new ZoomViewModel();

        public UndoRedoViewModel UndoRedoViewModel { get; } = new UndoRedoViewModel();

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

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

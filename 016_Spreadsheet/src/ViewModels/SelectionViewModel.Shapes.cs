using System.Windows;
using System.Windows.Media;
using DocumentLibrary;
using ExcelLibInterop;
using Spreadsheet.EventSources;
using QuareFen.Wpf.Display;
using Spreadsheet.Utils;
using TextEditing;
using Color = System.Windows.Media.Color;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selection's drawing objects: the shape editor over the sheet view (it registers itself here), its view model,
    /// the engine's shapes editor of the active sheet, and what the shape panels may change; and how dragged cells
    /// would land.
    /// </summary>
    public partial class SelectionViewModel
    {
        private ExcelShapeEditor excelShapeEditor;
        private DraggingType draggingType = DraggingType.Range;

        public ExcelShapeEditor ExcelShapeEditor
        {
            get => excelShapeEditor;
            set
            {
                excelShapeEditor = value;
                OnPropertyChanged(nameof(ExcelShapeEditor));
                OnPropertyChanged(nameof(ShapeEditorVisible));
            }
        }

        public ShapeEditorViewModel ShapeEditorViewModel => ExcelShapeEditor?.EditorViewModel;

        public ExcelShapeEditorViewModel ExcelShapeEditorViewModel => ShapeEditorViewModel as ExcelShapeEditorViewModel;

        /// <summary>The engine's editor of the active sheet's drawing objects, or null without a workbook.</summary>
        public ShapesSheetEditor ShapesSheetEditor
        {
            get
            {
                if (!ExcelLib.HasInstance())
                {
                    return null;
                }
                System.IntPtr shapesEditor = ExcelLib.getSheetsShapesEditor();
                return shapesEditor == System.IntPtr.Zero ? null : new ExcelWorksheetDrawingEditor(shapesEditor, false);
            }
        }

        /// <summary>Visible while the shape editor, which stands over the sheet view, has a drawing object selected (a menu
        /// opened from the sheet view's keyboard goes to the object), else collapsed.</summary>
        public Visibility ShapeEditorVisible => ShapeEditorViewModel?.HasSelectedShape == true ? Visibility.Visible : Visibility.Collapsed;

        public bool CanFormatShape => ExcelShapeEditor?.CanFormatShape() ?? false;

        public bool CanChangeShapeSize => ExcelShapeEditor?.CanMoveSizeSelected ?? false;

        public bool IsChartElementSelected => !ChartElementNotSelected;

        /// <summary>How dragged cells would land (the drag's border shows it).</summary>
        public DraggingType DraggingType
        {
            get => draggingType;
            set
            {
                if (draggingType != value)
                {
                    draggingType = value;
                    OnPropertyChanged(nameof(DraggingType));
                }
            }
        }

        /// <summary>Forgets the cells copied or cut inside the workbook: nothing waits to be pasted any more.</summary>
        public void DoClearClipboardObject()
        {
            InternalPasteVisible = Visibility.Collapsed;
            GlobalControlEvents.OnCopyCutRangeChanged(this);
        }

        /// <summary>A drawing object was selected or changed: what the shape panels may change is read again.</summary>
        public void UpdatePropertiesOnObjectSelected()
        {
            OnPropertyChanged(nameof(ShapeEditorViewModel));
            OnPropertyChanged(nameof(ShapeEditorVisible));
            OnPropertyChanged(nameof(CanFormatShape));
            OnPropertyChanged(nameof(CanChangeShapeSize));
            OnPropertyChanged(nameof(IsChartElementSelected));
        }

        /// <summary>The selected chart changed: its format panel reads the chart again.</summary>
        public void RefreshSideBarChartPropertiesEditor()
        {
            ViewModelsFactory.ChartFormatViewModelOrNull?.UpdateOnObjectSelected(true, -1);
        }

        /// <summary>Commits the changes that the shape editor has begun on the selected drawing objects.</summary>
        public void actionCommitChanges()
        {
            if (ShapeEditorViewModel?.IsPerformingChanges ?? false)
            {
                ShapeEditorViewModel.CommitChanges();
            }
        }

        /// <summary>A drawing colour as the screen shows it, in the workbook's theme.</summary>
        public static Color ToWindowsColor(DrawMLColor color)
        {
            uint argb = ExcelLib.DrawMLColorToRGB(color);
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }
}

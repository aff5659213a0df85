using System.ComponentModel;
using System.Windows;
using ExcelLibInterop;
using Spreadsheet.EventSources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selection on the active sheet: its range as the engine holds it, how it was made (by finger, or a fill
    /// dragged by touch), and the cells copied or cut inside the workbook that a paste takes (the paste bar shows
    /// while there are some); the workbook's theme colours for the colour pickers of what is selected; the borders,
    /// protection and number format of the selected cells and the selected pivot table, whose commands reach them here.
    /// </summary>
    public partial class SelectionViewModel : INotifyPropertyChanged
    {
        private readonly ThemeViewModel theme;
        private bool selectionByFinger;
        private bool isInFillTapMode;
        private Visibility internalPasteVisible = Visibility.Collapsed;

        public SelectionViewModel(ThemeViewModel theme)
        {
            this.theme = theme;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public MiraLor.Controls.ThemeColorsViewModel ThemeColorsViewModel => theme.ThemeColorsViewModel;

        public BordersFormatRibbonViewModel BordersViewModel { get; } = new BordersFormatRibbonViewModel();

        public ProtectionFormatRibbonViewModel ProtectionViewModel { get; } = new ProtectionFormatRibbonViewModel();

        public Ribbon.NumberFormatRibbonViewModel NumFormat { get; } = new Ribbon.NumberFormatRibbonViewModel();

        public SideBars.PivotTableSideBarViewModel PivotsViewModel { get; } = new SideBars.PivotTableSideBarViewModel();

        /// <summary>Whether the workbook's own copied cells were cut or copied, for the paste region that a paste covers.</summary>
        public static PasteType ClipboardPasteType { get; set; }

        /// <summary>The selected range, read from the engine on each call.</summary>
        public ExcelRange ActiveRange => ExcelLib.ActiveRange;

        public bool SelectionByFinger
        {
            get => selectionByFinger;
            set
            {
                if (selectionByFinger != value)
                {
                    selectionByFinger = value;
                    OnPropertyChanged(nameof(SelectionByFinger));
                }
            }
        }

        public bool IsInFillTapMode
        {
            get => isInFillTapMode;
            set
            {
                if (isInFillTapMode != value)
                {
                    isInFillTapMode = value;
                    OnPropertyChanged(nameof(IsInFillTapMode));
                }
            }
        }

        /// <summary>Visible while cells copied or cut inside the workbook wait to be pasted.</summary>
        public Visibility InternalPasteVisible
        {
            get => internalPasteVisible;
            set
            {
                if (internalPasteVisible != value)
                {
                    internalPasteVisible = value;
                    OnPropertyChanged(nameof(InternalPasteVisible));
                }
            }
        }

        /// <summary>False while an element of the selected chart (a series, an axis, a title …) is selected in the chart editor.</summary>
        public bool ChartElementNotSelected => !(Spreadsheet.Utils.ExcelUIChartEditor.Instance?.hasElementSelection() ?? false);

        /// <summary>The selection holds merged cells (the in-cell editor then spans the merged box).</summary>
        public bool HasMerged => ExcelLib.IsSelectionMerged();

        /// <summary>A filter changed which rows show: the selection stays where it is, its display is updated.</summary>
        public void filterChanged()
        {
            GlobalControlEvents.OnSelectionChanged(this, new SelectionChangedEventArgs(false, true));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

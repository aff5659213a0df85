using System.ComponentModel;
using System.Windows.Controls.Primitives;
using ExcelLibInterop;
using MiraLor;
using OfficeSuite.Localization.Resources;
using QuareFen.Localization.Resources;

namespace Spreadsheet.ViewModels
{
    /// <summary>
    /// The selected chart's format model (the chart element that is selected, and where the chart's side buttons stand); ViewModelsFactory hands out the one instance. Its members come with the callers that use them (ExcelShapeEditor, ChartElementsControl: left out).
    /// It is the chart panels' formula validator: the engine says whether a title, a data range, the labels or a series'
    /// name and values are valid; where asked, an invalid one is reported to the user.
    /// </summary>
    public class ChartFormatViewModel : Chart.IChartFormulaValidator, INotifyPropertyChanged
    {
        private PlacementMode chartExternalControlPlacement = PlacementMode.Right;
        private double chartExternalControlHOffset;
        private int selectedChartElement = -1;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>On which side of the selected chart its side buttons stand (the shape editor puts them where there is room).</summary>
        public PlacementMode ChartExternalControlPlacement
        {
            get => chartExternalControlPlacement;
            set { chartExternalControlPlacement = value; OnPropertyChanged(nameof(ChartExternalControlPlacement)); }
        }

        /// <summary>The side buttons' horizontal distance from the chart: negative on its left.</summary>
        public double ChartExternalControlHOffset
        {
            get => chartExternalControlHOffset;
            set { chartExternalControlHOffset = value; OnPropertyChanged(nameof(ChartExternalControlHOffset)); }
        }

        /// <summary>The selected element of the selected chart, -1 for the chart as a whole.</summary>
        public int SelectedChartElement => selectedChartElement;

        /// <summary>A chart (or one of its elements) was selected, or the selection left it: the panels read the chart's format again.</summary>
        public void UpdateOnObjectSelected(bool selected, int element)
        {
            selectedChartElement = selected ? element : -1;
            OnPropertyChanged(null);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public bool IsValidChartTitle(string value, bool showErrorMessage) => Report(ExcelLib.IsValidChartTitle(value), showErrorMessage);

        public bool IsValidChartDataRange(string value, bool showErrorMessage) => Report(ExcelLib.IsValidChartDataRange(value), showErrorMessage);

        public bool IsValidChartHorizontalLabels(string value, bool showErrorMessage) => Report(ExcelLib.IsValidChartHorizontalLabels(value), showErrorMessage);

        public bool IsValidChartSeriesName(string value, bool showErrorMessage) => Report(ExcelLib.IsValidChartTitle(value), showErrorMessage);

        public bool IsValidChartXValues(string value, bool showErrorMessage) => Report(ExcelLib.IsValidSeriesRange(value), showErrorMessage);

        public bool IsValidChartYValues(string value, bool showErrorMessage) => Report(ExcelLib.IsValidSeriesRange(value), showErrorMessage);

        public bool IsValidChartZValues(string value, bool showErrorMessage) => Report(ExcelLib.IsValidSeriesRange(value), showErrorMessage);

        private static bool Report(bool isValid, bool showErrorMessage)
        {
            if (!isValid && showErrorMessage)
            {
                GaldeTix.Show(OfficeStrings.InvalidReference, InternationalStrings.Sheets, GaldeTixButton.OK);
            }

            return isValid;
        }
    }
}

/*
 * Exposes one chart series' name and its X, Y and Z value formulas as editable strings for the
 * series at SeriesIndex. Each getter reads the formula from the editor and turns it into display
 * text with ExcelLib.ResolveChartFormula. X, Y and Z return an empty string when the editor does
 * not support that formula for the series. Each setter skips unchanged text, checks it with the
 * optional ChartFormulaValidator, logs the edit, builds a SerieFormula with MakeFormula and
 * applies it through changeChart. It then re-raises its property so the view shows what the editor
 * now holds.
 */
using System.ComponentModel;
using DocumentLibrary;

namespace Spreadsheet.ViewModels.Chart
{
    public class ChartSeriesDataViewModel : ChartBaseViewModel
    {
        /// <summary>
        /// Supplies the series index; the name setter updates its DisplayName after a successful
        /// rename.
        /// </summary>
        private SeriesInfo _seriesInfo;

        public uint SeriesIndex
        {
            get
            {
                return _seriesInfo.Index;
            }
        }

        public ChartSeriesDataViewModel(IChartEditor chartEditor, SeriesInfo seriesInfo,
            bool isExpanded = false)
            : base(chartEditor, isExpanded)
        {
            _seriesInfo = seriesInfo;
        }

        public string SelectedSeriesName
        {
            get
            {
                // With no editor the whole call chain yields null, and that null is passed to
                // ResolveChartFormula as is.
                string value = ExcelLibInterop.ExcelLib.ResolveChartFormula(chartEditor()?.getSerieName(SeriesIndex).getValue())  ;
                return value;
            }
            set
            {
                // Compared with the resolved display text, so re-entering the same text does
                // nothing.
                if (value != SelectedSeriesName)
                {
                    // When no validator is assigned, any value is accepted.
                    if (ChartFormulaValidator?.IsValidChartSeriesName(value, true) ?? true)
                    {
                        Utils.ChartAnalytics.LogAction("EditSeries", chartEditor()?.getChartType() ?? InsertType.CUSTOM);
                        SerieFormula serieName = MakeFormula(value);
                        // DisplayName is refreshed only when changeChart reports success; it
                        // becomes an empty string if the editor is gone by then.
                        if (changeChart(() => chartEditor()?.setSerieName(SeriesIndex, serieName)))
                        {
                            _seriesInfo.DisplayName = chartEditor()?.getSerieDisplayName(SeriesIndex) ?? "";
                        }
                    }

                    // Raised even when validation rejected the value, so a binding reads the
                    // getter again and shows the editor's current name.
                    RaisePropertyChanged("SelectedSeriesName");
                }
            }
        }

        public string SelectedSeriesXValues
        {
            get
            {
                // When the series does not support X values this returns empty, so the setter
                // treats empty input as unchanged and does nothing.
                if (XSeriesDetailsVisibility)
                    return ExcelLibInterop.ExcelLib.ResolveChartFormula(chartEditor()?.getXFormula(SeriesIndex).getValue());
                return string.Empty;
            }

            set
            {
                if (value != SelectedSeriesXValues)
                {
                    if (ChartFormulaValidator?.IsValidChartXValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        Utils.ChartAnalytics.LogAction("EditSeries", chartEditor()?.getChartType() ?? InsertType.CUSTOM);
                        changeChart(() => chartEditor()?.setXFormula(SeriesIndex, fmla));
                    }
                    RaisePropertyChanged("SelectedSeriesXValues");
                }
            }
        }

        public string SelectedSeriesYValues
        {
            get
            {
                if (YSeriesDetailsVisibility)
                    return ExcelLibInterop.ExcelLib.ResolveChartFormula(chartEditor()?.getYFormula(SeriesIndex).getValue());
                return string.Empty;
            }

            set
            {
                if (value != SelectedSeriesYValues)
                {
                    if (ChartFormulaValidator?.IsValidChartYValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        Utils.ChartAnalytics.LogAction("EditSeries", chartEditor()?.getChartType() ?? InsertType.CUSTOM);
                        changeChart(() => chartEditor()?.setYFormula(SeriesIndex, fmla));
                    }
                    RaisePropertyChanged("SelectedSeriesYValues");
                }
            }
        }

        public string SelectedSeriesZValues
        {
            get
            {
                if (ZSeriesDetailsVisibility)
                    return ExcelLibInterop.ExcelLib.ResolveChartFormula(chartEditor()?.getZFormula(SeriesIndex).getValue());
                return string.Empty;
            }

            set
            {
                if (value != SelectedSeriesZValues)
                {
                    if (ChartFormulaValidator?.IsValidChartZValues(value, true) ?? true)
                    {
                        SerieFormula fmla = MakeFormula(value);
                        Utils.ChartAnalytics.LogAction("EditSeries", chartEditor()?.getChartType() ?? InsertType.CUSTOM);
                        changeChart(() => chartEditor()?.setZFormula(SeriesIndex, MakeFormula(value)));
                    }
                    RaisePropertyChanged("SelectedSeriesZValues");
                }
            }
        }

        public bool XSeriesDetailsVisibility
        {
            get
            {
                // Returns false instead of failing when there is no editor.
                return chartEditor()?.supportsXFormula(SeriesIndex) ?? false;
            }
        }
        public bool YSeriesDetailsVisibility
        {
            get
            {
                return chartEditor()?.supportsYFormula(SeriesIndex) ?? false;
            }
        }
        public bool ZSeriesDetailsVisibility
        {
            get
            {
                return chartEditor()?.supportsZFormula(SeriesIndex) ?? false;
            }
        }

        /// <summary>
        /// Optional and assigned after construction; null disables validation in every setter.
        /// </summary>
        public IChartFormulaValidator ChartFormulaValidator { get; set; }
    }
}

/*
 * Keeps the chart data options panel in step with the selected chart and writes the user's edits
 * back to it. The panel shows the chart's series, data range, series orientation and horizontal
 * labels. After Initialize subscribes it to global selection, chart-type, sheet-rename and
 * data-range events, each event calls UpdateOnObjectChanged. That method rebuilds the series list,
 * reloads the fields from the chart editor and ExcelLib, and raises change notifications. The edit
 * setters check the value with ChartFormulaValidator, push it to the chart, fire ChartRefsChanged
 * and then call UpdateOnObjectChanged, so the panel shows what the chart holds after the edit.
 * Shutdown must undo Initialize's subscriptions.
 */
using DocumentLibrary;
using ExcelLibInterop;
using QuareFen.Localization.Resources;
using MiraLor;
using MiraLor.Commands;
using Spreadsheet.Descriptors;
using Spreadsheet.EventSources;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Chart;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Spreadsheet.ViewModels
{
    public class ChartDataOptionsViewModel : INotifyPropertyChanged
    {
        #region Fields

        #region View

        private ChartSeriesDataViewModel _chartSeriesDataViewModel;
        private ChartTypeDescription _selectedChartTypeItem;
        private SeriesInfo _selectedChartSeries;
        /// <summary>
        /// Starts at 1, so the second format page is selected until a binding changes it.
        /// </summary>
        private int _formatPageIndex = 1;

        #endregion

        #region Model

        private bool _isActive;
        private bool _canActivate;
        /// <summary>
        /// Holds the orientation last read from or written to ExcelLib; UpdateOnObjectChanged
        /// assigns it directly so that no setter side effects run.
        /// </summary>
        private bool _seriesInColumns = true;
        private string _chartDataRange = String.Empty;
        private string _horizontalDataLabels = String.Empty;
        private InsertType _chartType;
        private ObservableCollection<SeriesInfo> _series;
        /// <summary>
        /// Built once in the constructor from the sheet's shapes-editor handle.
        /// </summary>
        private ExcelWorksheetDrawingEditor _shapeEditor;

        #endregion

        #endregion


        #region Properties

        #region View Model

        public ChartSeriesDataViewModel ChartSeriesDataViewModel
        {
            get { return _chartSeriesDataViewModel; }
            set
            {
                if (value != ChartSeriesDataViewModel)
                {
                    _chartSeriesDataViewModel = value;
                    RaisePropertyChanged("ChartSeriesDataViewModel");

                }
            }
        }


        public int FormatPageIndex
        {
            get
            {
                return _formatPageIndex;
            }
            set
            {
                if (value != _formatPageIndex)
                {
                    _formatPageIndex = value;
                    RaisePropertyChanged("FormatPageIndex");
                }
            }
        }



        /// <summary>
        /// Stores the item and notifies without asking the chart editor or changing the chart,
        /// unlike the SelectedChartTypeItem setter.
        /// </summary>
        public void setSelectedChartTypeItem(ChartTypeDescription desc)
        {
            if (desc != _selectedChartTypeItem)
            {
                _selectedChartTypeItem = desc;
                RaisePropertyChanged("SelectedChartTypeItem");
            }
        }

        public ChartTypeDescription SelectedChartTypeItem
        {
            get { return _selectedChartTypeItem; }
            set
            {

                // Nothing happens without a chart editor, so a binding write then leaves the old
                // selection in place.
                if (value != _selectedChartTypeItem && chartEditor() != null)
                {
                    // A null item counts as chart type 0, so going from null to an item whose type
                    // is 0 makes no change.
                    var currentChartType = _selectedChartTypeItem != null ? _selectedChartTypeItem.ChartType : 0;
                    var newChartType = value != null ? value.ChartType : 0;

                    if (currentChartType != newChartType)
                    {
                        // When no item was selected before, the value is only stored and the chart
                        // is not converted.
                        if (_selectedChartTypeItem != null)
                        {

                            if (chartEditor().canChangeChartType(newChartType))
                                ViewModelsFactory.ChartTypesViewModel.ChangeChartType(newChartType);
                            else
                            {

                                MiraLor.GaldeTix.Show(OfficeSuite.Localization.Resources.OfficeStrings.Err_ChangeChartType,
                                                            QuareFen.Localization.Resources.InternationalStrings.SheetsApplicationName);

                                // The field still holds the old item, so raising the event makes
                                // the binding read it back and undo the rejected choice in the UI.
                                RaisePropertyChanged("SelectedChartTypeItem");//hack to overwrite the current value

                                return;
                            }
                        }

                        _selectedChartTypeItem = value;
                        RaisePropertyChanged("SelectedChartTypeItem");
                    }
                }
            }
        }


        public bool IsActive
        {
            get
            {
                // Reads false in viewer mode even when a chart is selected, though the stored flag
                // stays set.
                return _isActive && ViewModelsFactory.DocumentViewModel.IsViewerModeDisabled;
            }
            set
            {
                if (value != _isActive)
                {
                    _isActive = value;
                    RaisePropertyChanged("IsActive");
                }
            }
        }


        public bool CanActivate
        {
            get { return _canActivate; }
            set
            {
                if (value != _canActivate)
                {
                    _canActivate = value;
                    RaisePropertyChanged("CanActivate");
                }
            }
        }

        public ObservableCollection<SeriesInfo> Series
        {
            get { return _series; }
        }

        /// <summary>
        /// An index at or past the end of Series clears the selection, and that also drops
        /// ChartSeriesDataViewModel.
        /// </summary>
        internal void SelectSerieByIndex(uint v)
        {
            if (v < Series.Count())
                SelectedChartSeries = Series[(int)v];
            else
            {
                SelectedChartSeries = null;
            }
        }

        public SeriesInfo SelectedChartSeries
        {
            get { return _selectedChartSeries; }
            set
            {

                // Reselecting the same series does not replace its ChartSeriesDataViewModel.
                if (value != SelectedChartSeries)
                {
                    _selectedChartSeries = value;
                    RaisePropertyChanged("SelectedChartSeries");
                    if (value != null)
                    {
                        // Each new selection gets a fresh editor view model for that series, and
                        // the previous one is dropped.
                        this.ChartSeriesDataViewModel = new ChartSeriesDataViewModel(ExcelUIChartEditor.Instance,
                                                                            value,
                                                                            false);
                        ChartSeriesDataViewModel.ChartFormulaValidator = ViewModelsFactory.ChartFormatViewModel;
                    }
                    else
                    {
                        this.ChartSeriesDataViewModel = null;
                    }
                }
            }
        }

        public bool IsSeriesInColumns
        {
            get { return _seriesInColumns; }
            set
            {
                // Nothing is written unless a chart editor exists.
                if (value != _seriesInColumns && chartEditor() != null)
                {
                    _seriesInColumns = value;
                    ChartAnalytics.LogAction("EditDataOrientation", chartEditor().getChartType());
                    // Writes the new orientation to the chart before notifying, so the
                    // IsSeriesInRows getter, which negates this field, already reads the new
                    // state.
                    ExcelLib.SetChartSeriesOrientaion(_seriesInColumns);
                    RaisePropertyChanged("IsSeriesInColumns");

                    RaisePropertyChanged("IsSeriesInRows");
                    
                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    // Changing the orientation changes which cells form each series, so the series
                    // list and labels are rebuilt from the chart.
                    UpdateOnObjectChanged();
                }
            }
        }

        public bool IsSeriesInRows
        {
            get { return !IsSeriesInColumns; }
            // Goes through the IsSeriesInColumns setter, so it does the same logging, write and
            // refresh.
            set { IsSeriesInColumns = !value; }
        }

        public bool IsSeriesInColumnsEnabled
        {
            get
            {
                // Switching rows and columns is offered only when a data range exists.
                return !String.IsNullOrEmpty(_chartDataRange);
            }
        }

        public bool HasHorizontalLabels
        {
            get
            {
                // Scatter and bubble charts return false; every other type, including CUSTOM when
                // no editor was found, returns true.
                return _chartType != InsertType.SCATTER &&
                     _chartType != InsertType.BUBBLE;
            }
        }

        /// <summary>
        ///This should be used only for the X values formula(getXFormula)
        /// </summary>
        public string HorizontalLabels
        {
            get { return _horizontalDataLabels; }
            set
            {
                IChartEditor excelChart = chartEditor();
                if (value != _horizontalDataLabels && excelChart != null )
                {
                    // The formula is built from the selected series' view model, so without a
                    // selected series the value is not applied; with no validator set, any value
                    // passes.
                    if (ChartSeriesDataViewModel != null && (ChartFormulaValidator?.IsValidChartHorizontalLabels(value, true) ?? true))
                    {
                        _horizontalDataLabels = value;
                        ChartAnalytics.LogAction("EditDataRange",_chartType);
                        SerieFormula formula = ChartSeriesDataViewModel.MakeFormula(value);
                        // The change is wrapped in a begin/commit pair so the editor can apply it
                        // as one unit; if the commit fails while changes are still open, they are
                        // cancelled.
                        excelChart.beginChanges();
                        excelChart.setCategoryAxisLabelsFormula(formula);
                        if (!excelChart.commitChanges() && excelChart.isPerformingChanges())
                        {
                            excelChart.cancelChanges();
                        }
                    }
                    // Runs whether or not the value was applied, so a rejected entry is replaced
                    // by the labels read back from the chart when a chart is selected.
                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    UpdateOnObjectChanged();
                }
            }
        }

        /// <summary>
        /// Created on first access of SwitchRowsColumns and reused after that.
        /// </summary>
        private ICommand __switchRowsColumns;
		
		        [EditCommand(Name = "SwitchRowsColumns", 
		            Factory = "ViewModelsFactory.EditCommandFactory()")]
		        private void DoSwitchRowsColumns(object arg)
		        {
		            // Flips the orientation through IsSeriesInRows, which applies it to the chart
		            // and refreshes the panel.
		            IsSeriesInRows = !IsSeriesInRows;
		        }
				
        public ICommand SwitchRowsColumns
        {
            get
					{
					    // The delegate command is wrapped by the edit command factory before it is
					    // cached.
					    return __switchRowsColumns ?? (__switchRowsColumns = ViewModelsFactory.
					        EditCommandFactory().Create(new DelegateCommand(DoSwitchRowsColumns)));
					}
        }
		


        public string ChartDataRange
        {
            get { return _chartDataRange; }
            set
            {
                if (value != _chartDataRange)
                {
                    // An invalid range is neither stored nor written, but the refresh below still
                    // runs and reloads the chart's real range.
                    if (ChartFormulaValidator?.IsValidChartDataRange(value, true)  ?? true)
                    {
                        ChartAnalytics.LogAction("EditDataRange", _chartType);
                        _chartDataRange = value;
                        ExcelLib.SetChartDataRange(_chartDataRange);
                    }

                    GlobalControlEvents.OnChartRefsChanged(this, EventArgs.Empty);
                    UpdateOnObjectChanged();
                }
            }
        }
        #endregion

        #endregion

        #region Methods

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Counts constructions across all instances; each instance keeps its own sequence number
        /// in _myInstance.
        /// </summary>
        static int _instanceCount = 0;
        int _myInstance;

        public ChartDataOptionsViewModel()
        {
            _instanceCount++;
            this._myInstance = _instanceCount;
            IntPtr shapesEditor = ExcelLib.getSheetsShapesEditor();

            //create the editor only to access public properties and member methods, 
            this._shapeEditor = new ExcelWorksheetDrawingEditor(shapesEditor, false);
            // The validator is taken from the chart format view model, and each new series view
            // model gets the same one.
            ChartFormulaValidator = ViewModelsFactory.ChartFormatViewModel;
            // Loads the current selection at once, so a panel created while a chart is selected
            // starts filled in.
            this.UpdateOnObjectChanged();
        }



        #endregion

        #region GlobalEvents

        /// <summary>
        /// The handlers stay attached to the static events until Shutdown removes them.
        /// </summary>
        public void Initialize(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected += new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);
            GlobalControlEvents.ObjectRemoved += new ObjectRemovedEventHandler(GlobalControlEvents_ObjectRemoved);
            GlobalControlEvents.SelectedChartTypeChanged += new SelectedChartTypeChangedHandler(GlobalControlEvents_SelectedChartTypeChanged);
            GlobalControlEvents.SheetRenamed += new SheetRenamedHandler(GlobalControlEvents_SheetRenamed);
            GlobalControlEvents.ChartDataRangeChanged += new ChartDataRangeChangedHandler(GlobalControlEvents_ChartDataRangeChanged);

        }

        /// <summary>
        /// Removing new delegate instances works because delegates compare equal when target and
        /// method match.
        /// </summary>
        public void Shutdown(ExcelViewModel parent)
        {
            GlobalControlEvents.ObjectSelected -= new ObjectSelectedEventHandler(GlobalControlEvents_ObjectSelected);
            GlobalControlEvents.ObjectRemoved -= new ObjectRemovedEventHandler(GlobalControlEvents_ObjectRemoved);
            GlobalControlEvents.SelectedChartTypeChanged -= new SelectedChartTypeChangedHandler(GlobalControlEvents_SelectedChartTypeChanged);
            GlobalControlEvents.SheetRenamed -= new SheetRenamedHandler(GlobalControlEvents_SheetRenamed);
            GlobalControlEvents.ChartDataRangeChanged -= new ChartDataRangeChangedHandler(GlobalControlEvents_ChartDataRangeChanged);
        }

        /// <summary>
        /// When null, the range and label setters accept any value without checking it.
        /// </summary>
        public Chart.IChartFormulaValidator ChartFormulaValidator { get; set; }

        void GlobalControlEvents_ObjectRemoved(object sender, IntEventArgs args)
        {
            // A removed object leaves nothing to edit, so the panel is disabled without asking the
            // chart editor.
            this.IsActive = false;
            this.CanActivate = false;
        }
        private IChartEditor chartEditor()
        {
            return ExcelUIChartEditor.Instance;
        }

        internal void UpdateOnObjectChanged()
        {
            if (chartEditor()?.hasChartSelection() ?? false)
            {
                IsActive = true;
                CanActivate = true;


                //Update Properties
                uint? chartSeriesCount = chartEditor()?.getSeriesCount();

                _series = new ObservableCollection<SeriesInfo>();
               
                // Builds a new collection each time instead of clearing the old one, and notifies
                // Series so bindings switch to it.
                for (uint i = 0; i < chartSeriesCount; i++)
                {
                    _series.Add(new SeriesInfo() { DisplayName = chartEditor()?.getSerieDisplayName(i), Index = i });
                }

                RaisePropertyChanged("Series");
                // Selects the first series when there is one, which creates its series view model;
                // with no series the series view model is cleared.
                if (chartSeriesCount > 0)
                {
                    SelectedChartSeries = Series[0];
                }
                else
                {
                    ChartSeriesDataViewModel = null;
                }
                // CUSTOM is the fallback when the chart editor returns null.
                _chartType = chartEditor()?.getChartType() ?? InsertType.CUSTOM;
                _seriesInColumns = ExcelLib.GetChartSeriesOrientaion();
                _chartDataRange = ExcelLib.GetChartDataRange();
                _horizontalDataLabels = string.Empty;

                // The shared label formula comes from series 0 and is kept only if every other
                // series has the same X formula. For example, with three series whose X formulas
                // are A, A and B, the loop stops at series 2 and the labels become empty.
                if (chartSeriesCount > 0)
                {
                    _horizontalDataLabels = chartEditor()?.getXFormula(0).getValue();
                }

                for (uint i = 1; i < chartSeriesCount; i++)
                {
                    if (_horizontalDataLabels != chartEditor()?.getXFormula(i).getValue())
                    {
                        _horizontalDataLabels = string.Empty;
                        break;
                    }
                }

                // The stored formula is resolved by ExcelLib before it is shown.
                _horizontalDataLabels = ExcelLib.ResolveChartFormula(_horizontalDataLabels);
                // The fields above were assigned directly, so these notifications are what update
                // the bindings, and the setters' writes back to the chart do not run.
                RaisePropertyChanged("IsSeriesInColumns");
                RaisePropertyChanged("IsSeriesInRows");
                RaisePropertyChanged("IsSeriesInColumnsEnabled");
                RaisePropertyChanged("ChartDataRange");
                RaisePropertyChanged("HorizontalLabels");
            }
            else
            {
                this.IsActive = false;
                this.CanActivate = false;
            }
        }

        void GlobalControlEvents_ObjectSelected(object sender, IntEventArgs args)
        {
            // Selection events whose value is int.MaxValue - 1 do not refresh the panel; all other
            // selections do.
            if (args.Value != int.MaxValue - 1)
                UpdateOnObjectChanged();
        }

        void GlobalControlEvents_SelectedChartTypeChanged(object sender, EventArgs e)
        {
            UpdateOnObjectChanged();
        }

        void GlobalControlEvents_SheetRenamed(object sender, IntEventArgs e)
        {
            UpdateOnObjectChanged();
        }

        void GlobalControlEvents_ChartDataRangeChanged(object sender, EventArgs e)
        {
            UpdateOnObjectChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

    }
}

/*
 * Exposes the editable settings of one chart axis to a bound view as properties, and every read
 * and write goes through the chart editor that the owning ChartPropertiesViewModel returns from
 * chartEditor(). Each setter first compares against the current value so that an unchanged value
 * does nothing. It then logs an analytics action, applies the edit inside _model.changeChart, and
 * raises PropertyChanged for the property and for any property derived from it. Enum-valued
 * settings are exposed as ints for selection controls, and the axis type and orientation captured
 * at construction choose the localized labels. Subclasses supply the gridline labels and switch on
 * the label features that the base reports as unsupported.
 */
namespace MiraLor.Controls
{
    using DocumentLibrary;
    using OfficeSuite.Localization.Resources;

    // This class is used for a given axis
    public abstract class BaseAxisPropertiesViewModel : MiraLor.ViewModelBase, IBaseAxisProperties
    {
        /// <summary>
        /// Owning view model; it supplies the chart editor, the ChartEx flag and changeChart,
        /// through which every edit here is applied.
        /// </summary>
        protected readonly ChartPropertiesViewModel _model;
        readonly ChartElementInformation.AxisType _axisType;
        readonly ChartElementInformation.Orientation _orientation;

        /// <summary>
        /// Axis type and orientation are read once from info and never re-read, so an instance
        /// keeps describing the axis it was built for.
        /// </summary>
        public BaseAxisPropertiesViewModel(ChartPropertiesViewModel model, ChartElementInformation info)
        {
            _model = model;
            _axisType = info.getAxisType();
            _orientation = info.getOrientation();
        }

        public bool IsChartEx => _model.IsChartEx;
        public bool IsNotChartEx => !_model.IsChartEx;

        protected ChartElementInformation.AxisType AxisType => _axisType;
        protected ChartElementInformation.Orientation AxisOrientationInfo => _orientation;

        #region Tick Marks
        /// <summary>
        /// Maps the tick mark to a selection index from 0 to 3 in the order none, in, out, cross;
        /// any other value falls back to 0, so it shows as none.
        /// </summary>
        static int TickMarkToInt(TickMark tickMark)
        {
            switch (tickMark)
            {
                case TickMark.none: return 0;
                case TickMark._in: return 1;
                case TickMark._out: return 2;
                case TickMark.cross: return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// Inverse of TickMarkToInt; an out-of-range index such as 5 or -1 becomes none, so a bad
        /// index clears the tick marks instead of throwing.
        /// </summary>
        static TickMark IntToTickMark(int val)
        {
            switch (val)
            {
                case 0: return TickMark.none;
                case 1: return TickMark._in;
                case 2: return TickMark._out;
                case 3: return TickMark.cross;
                default: return TickMark.none;
            }
        }

        public int MajorTickMarks
        {
            get
            {
                return TickMarkToInt(_model.chartEditor().getAxisMajorTickMark());
            }
            set
            {
                // Skips logging, editing and notifying when the index equals the current one, e.g.
                // setting 2 while the tick marks are already out.
                if(value != MajorTickMarks)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    // The lambda looks up the editor only when changeChart invokes it, and does
                    // nothing if the editor is null at that point.
                    _model.changeChart(() => _model.chartEditor()?.setAxisMajorTickMark(IntToTickMark(value)));
                    RaisePropertyChanged(nameof(MajorTickMarks));
                }
            }
        }

        public int MinorTickMarks
        {
            get
            {
                return TickMarkToInt(_model.chartEditor().getAxisMinorTickMark());
            }
            set
            {
                if(value != MinorTickMarks)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setAxisMinorTickMark(IntToTickMark(value)));
                    RaisePropertyChanged(nameof(MinorTickMarks));
                }
            }
        }
        #endregion

        #region Crosses
        public virtual string CrossesLabel => OfficeStrings.ChartAxisCrossesLabel;

        /// <summary>
        /// The caption for the custom crossing field depends on axis type: date, category number or
        /// axis value.
        /// </summary>
        public virtual string CrossesCustomLabel
        {
            get
            {
                switch (AxisType)
                {
                    case ChartElementInformation.AxisType.Date: return OfficeStrings.ChartAxisCrossesDate;
                    case ChartElementInformation.AxisType.Category: return OfficeStrings.ChartAxisCrossesCategoryNumber;
                    // The default shares the Value wording, so Serie axes and any other type get
                    // the axis-value caption.
                    default:
                    case ChartElementInformation.AxisType.Value: return OfficeStrings.ChartAxisCrossesAxisValue;
                }
            }
        }

        public virtual string CrossesMaximumLabel
        {
            get
            {
                switch (AxisType)
                {
                    case ChartElementInformation.AxisType.Date: return OfficeStrings.ChartAxisCrossesMaximumDate;
                    case ChartElementInformation.AxisType.Category: return OfficeStrings.ChartAxisCrossesMaximumCategoryNumber;
                    default:
                    case ChartElementInformation.AxisType.Value: return OfficeStrings.ChartAxisCrossesMaximumAxisValue;
                }
            }
        }
        #endregion

        #region Labels
        /// <summary>
        /// These feature flags default to false so a generic axis hides these controls; subclasses
        /// override the ones they support.
        /// </summary>
        public virtual bool IsLabelSkipSupported => false;
        public virtual bool IsTickMarkSkipSupported => false;
        public virtual bool IsLabelOffsetSupported => false;

        public virtual bool IsMultiLevelLabelsSupported => false;
        /// <summary>
        /// Here this is a plain stored flag not backed by the chart; it reflects the document only
        /// where a subclass overrides it.
        /// </summary>
        public virtual bool IsMultiLevelLabelsEnabled { get; set; } = false;
        #endregion

        #region Gridlines
        /// <summary>
        /// The gridline members treat a null editor as no support and no gridlines, so bindings
        /// read false instead of failing.
        /// </summary>
        public bool SupportGridlines => _model.chartEditor()?.selectedAxisSupportsGridlines() ?? false;

        public bool HasMajorGridLines
        {
            get { return _model.chartEditor()?.selectedAxisHasMajorGridlines() ?? false; }
            set
            {
                if(value != HasMajorGridLines)
                {
                    // Gridline edits are logged under their own action name, unlike the other axis
                    // edits, which use EditAxis.
                    ChartAnalytics.LogAction("EditGridlines", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setMajorGridlinesForSelectedAxis(value));
                    RaisePropertyChanged(nameof(HasMajorGridLines));
                }
            }
        }

        public abstract string MajorGridlinesLabel { get; }

        public bool HasMinorGridLines
        {
            get { return _model.chartEditor()?.selectedAxisHasMinorGridlines() ?? false; }
            set
            {
                if(value != HasMinorGridLines)
                {
                    ChartAnalytics.LogAction("EditGridlines", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setMinorGridlinesForSelectedAxis(value));
                    RaisePropertyChanged(nameof(HasMinorGridLines));
                }
            }
        }

        public abstract string MinorGridlinesLabel { get; }
        #endregion

        #region Tick Labels
        public int TickLabelPosition
        {
            get
            {
                // With no editor the position reads as nextTo; the enum's numeric value is what
                // the view binds to.
                DocumentLibrary.TickLabelPosition ret = _model.chartEditor()?.getTickLabelPosition() ?? DocumentLibrary.TickLabelPosition.nextTo;
                return (int)ret;
            }
            set
            {
                if(value != TickLabelPosition)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    // The index is cast directly back to the enum, so view indices and enum values
                    // share one numbering.
                    _model.changeChart(() => _model.chartEditor()?.setTickLabelPosition((DocumentLibrary.TickLabelPosition)value));
                    RaisePropertyChanged(nameof(TickLabelPosition));
                }
            }
        }
        #endregion

        #region Axis Ordering
        // Change order of axis.
        public int AxisOrientation
        {
            get
            {
                DocumentLibrary.AxisOrientation ret = _model.chartEditor()?.getAxisOrientation() ?? DocumentLibrary.AxisOrientation.minMax;
                return (int)ret;
            }
            set
            {
                if(value != AxisOrientation)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setAxisOrientation((DocumentLibrary.AxisOrientation)value));
                    RaisePropertyChanged(nameof(AxisOrientation));
                    // IsReverseOrder is derived from AxisOrientation, so its binding is refreshed
                    // too.
                    RaisePropertyChanged(nameof(IsReverseOrder));
                }
            }
        }

        public bool IsReverseOrder
        {
            // True only for maxMin; with no editor the orientation reads as minMax, so this is
            // false.
            get { return AxisOrientation == (int)DocumentLibrary.AxisOrientation.maxMin; }
            set
            {
                // Routes through AxisOrientation so the change check, logging and both
                // notifications happen in one place; false selects minMax.
                AxisOrientation = value == true
                    ? (int)DocumentLibrary.AxisOrientation.maxMin
                    : (int)DocumentLibrary.AxisOrientation.minMax;
            }
        }

        /// <summary>
        /// Serie axes get their own reverse-order text here, unlike the crossing captions; unknown
        /// types use the values wording.
        /// </summary>
        public virtual string ReverseOrderLabel
        {
            get
            {
                switch (AxisType)
                {
                    case DocumentLibrary.ChartElementInformation.AxisType.Date: return OfficeStrings.ChartAxisDatesInReverseOrderLabel;
                    case DocumentLibrary.ChartElementInformation.AxisType.Serie: return OfficeStrings.ChartAxisSeriesInReverseOrderLabel;
                    case DocumentLibrary.ChartElementInformation.AxisType.Category: return OfficeStrings.ChartAxisCategoriesInReverseOrderLabel;
                    default:
                    case DocumentLibrary.ChartElementInformation.AxisType.Value: return OfficeStrings.ChartAxisValuesInReverseOrderLabel;
                }
            }
        }
        #endregion
    }
}

/*
 * Adds category-axis settings on top of the base axis view model: where the other axis crosses,
 * whether the axis sits on or between tick marks, label offset, label and tick-mark skip
 * intervals, and multi-level labels. The three crossing options behave as a radio group. Each
 * setter acts only when set to true, applies its choice, and refreshes all three options plus the
 * value text so the other choices clear. Skip and offset features are reported as supported only
 * when the chart is not a ChartEx chart, and the vertical gridline captions are supplied here.
 */
namespace MiraLor.Controls
{
    using DocumentLibrary;
    using OfficeSuite.Localization.Resources;

    // This class is used for a given axis
    public class CategoryAxisPropertiesViewModel : BaseAxisPropertiesViewModel, ILabelProperties, IAxisPositionProperties, ICrossesProperties
    {
        /// <summary>
        /// All state lives in the base class and the chart editor; this constructor adds nothing.
        /// </summary>
        public CategoryAxisPropertiesViewModel(ChartPropertiesViewModel model, ChartElementInformation info)
            : base(model, info)
        {
        }

        #region Crosses
        // Axis Crossing
        public bool IsCrossesAuto
        {
            // Auto applies when no explicit crossing value is stored and either no crosses type is
            // set or the type is autoZero; e.g. a stored value of 3 makes this false whatever the
            // type. A null editor also reads as auto.
            get { return !(_model.chartEditor()?.hasCrossesAtValue() ?? false) && (!(_model.chartEditor()?.hasCrossesType() ?? false) || _model.chartEditor()?.getCrossesType() == DocumentLibrary.CrossesType.autoZero); }
            set
            {
                // Setting false is ignored; the group is cleared only by selecting another option.
                if(value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setCrossesType(CrossesType.autoZero));
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        public bool IsCrossesCustom
        {
            // Custom means an explicit crossing value is stored, and both the Auto and Maximum
            // getters return false in that case.
            get { return _model.chartEditor()?.hasCrossesAtValue() ?? false; }
            set
            {
                if(value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    // Reuses the current value text if it parses as a double, otherwise crosses at
                    // 0, so switching to custom always stores a value.
                    if (double.TryParse(CrossesValue, out double res))
                        _model.changeChart(() => _model.chartEditor()?.setCrossesAtValue(res));
                    else
                        _model.changeChart(() => _model.chartEditor()?.setCrossesAtValue(0));
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        public bool IsCrossesMaximum
        {
            // Maximum requires no stored crossing value and a stored crosses type of max.
            get { return !(_model.chartEditor()?.hasCrossesAtValue() ?? false) && (_model.chartEditor()?.hasCrossesType() ?? false) && _model.chartEditor()?.getCrossesType() == DocumentLibrary.CrossesType.max; }
            set
            {
                if(value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setCrossesType(CrossesType.max));
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Any crossing change can alter all three options and the value text, so all four are
        /// refreshed together.
        /// </summary>
        void NotifyCrossesPropertiesChanged()
        {
            RaisePropertyChanged(nameof(IsCrossesAuto));
            RaisePropertyChanged(nameof(IsCrossesCustom));
            RaisePropertyChanged(nameof(IsCrossesMaximum));
            RaisePropertyChanged(nameof(CrossesValue));
        }

        public string CrossesValue
        {
            // Shows 0 when there is no editor; otherwise the stored value is formatted with the
            // current culture, matching the culture the setter parses with.
            get { return (_model.chartEditor()?.getCrossesAtValue().ToString()) ?? "0"; }

            set
            {
                // Text that does not parse, e.g. abc, is dropped without a notification, so the
                // field keeps what was typed; a number is stored as the crossing value and the
                // options are refreshed.
                if (double.TryParse(value, out double result))
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setCrossesAtValue(result));
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Horizontal axes get the horizontal crossing caption, and every other orientation gets
        /// the vertical one.
        /// </summary>
        public override string CrossesLabel => (AxisOrientationInfo == ChartElementInformation.Orientation.Horizontal) ?
                    OfficeStrings.ChartCrossesHorizontalLabel : OfficeStrings.ChartCrossesVerticalLabel;

        // Axis Position
        public bool IsCrossesSupported => _model.chartEditor()?.supportsCrosses() ?? false;

        public bool IsCrossBetweenSupported => _model.chartEditor()?.supportsCrossesBetween() ?? false;

        /// <summary>
        /// Kept separate from support because IsMultiLevelLabelsEnabled raises a change for this
        /// flag when multi-level labels are toggled.
        /// </summary>
        public bool IsCrossBetweenEditable => _model.chartEditor()?.canChangeCrossesBetween() ?? false;

        public bool IsAxisPositionOnTickMarks
        {
            // midCat is presented as on tick marks and between as between tick marks; with no
            // editor both read false.
            get { return _model.chartEditor()?.getCrossBetween() == CrossBetween.midCat; }
            set
            {
                // Setting false does nothing; both position flags are refreshed because selecting
                // one clears the other.
                if(value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setCrossBetween(CrossBetween.midCat));
                    RaisePropertyChanged(nameof(IsAxisPositionOnTickMarks));
                    RaisePropertyChanged(nameof(IsAxisPositionBetweenTickMarks));
                }
            }
        }

        public bool IsAxisPositionBetweenTickMarks
        {
            get { return _model.chartEditor()?.getCrossBetween() == CrossBetween.between; }
            set
            {
                if(value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setCrossBetween(CrossBetween.between));
                    RaisePropertyChanged(nameof(IsAxisPositionOnTickMarks));
                    RaisePropertyChanged(nameof(IsAxisPositionBetweenTickMarks));
                }
            }
        }
        #endregion

        #region Gridlines
        // Change flags.
        public override string MajorGridlinesLabel => OfficeStrings.ChartGridlinesVMajorLabel;
        public override string MinorGridlinesLabel => OfficeStrings.ChartGridlinesVMinorLabel;
        #endregion

        #region Labels
        public virtual int LabelOffset
        {
            // Reads 100 when there is no editor; otherwise the stored offset is converted to int
            // for binding.
            get { return (int)(_model.chartEditor()?.getAxisLabelOffset() ?? 100); }
            set
            {
                // There is no change check here, so every assignment is logged and written.
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                _model.changeChart(() => _model.chartEditor()?.setAxisLabelOffset((uint)value));
                RaisePropertyChanged(nameof(LabelOffset));
            }
        }

        public virtual string LabelSkip
        {
            get { return (_model.chartEditor()?.getAxisLabelSkip().ToString()) ?? ""; }
            set
            {
                // Only whole numbers of at least 1 are stored, e.g. 3; inputs such as 0, -1 or x
                // are ignored.
                if (uint.TryParse(value, out uint result) && result >= 1)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setAxisLabelSkip(result));
                }
                // Raised even when the input was rejected, so the view re-reads the stored
                // interval and the rejected text is replaced.
                RaisePropertyChanged(nameof(LabelSkip));
            }
        }

        public virtual string TickMarkSkip
        {
            get { return (_model.chartEditor()?.getAxisTickMarkSkip().ToString()) ?? ""; }
            set
            {
                if (uint.TryParse(value, out uint result) && result >= 1)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setAxisTickMarkSkip(result));
                }

                // As with LabelSkip, the notification always fires so that rejected text reverts.
                RaisePropertyChanged(nameof(TickMarkSkip));
            }
        }

        /// <summary>
        /// Skip intervals and label offset are offered only for non-ChartEx charts.
        /// </summary>
        public override bool IsLabelSkipSupported => IsNotChartEx;
        public override bool IsTickMarkSkipSupported => IsNotChartEx;

        // Label offset
        public override bool IsLabelOffsetSupported => IsNotChartEx;
        #endregion

        #region Multilevel Label
        /// <summary>
        /// Support comes from the editor; a null editor hides the option.
        /// </summary>
        public override bool IsMultiLevelLabelsSupported => _model.chartEditor()?.supportsMultiLevelLabels() ?? false;
        public override bool IsMultiLevelLabelsEnabled
        {
            get { return _model.chartEditor()?.getMultiLevelLabels() ?? false; }
            set
            {
                if(value != IsMultiLevelLabelsEnabled)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());
                    _model.changeChart(() => _model.chartEditor()?.setMultiLevelLabels(value));
                    RaisePropertyChanged(nameof(IsMultiLevelLabelsEnabled));
                    // Toggling multi-level labels can change whether cross-between is editable and
                    // which position is in effect, so those bindings are refreshed too.
                    RaisePropertyChanged(nameof(IsCrossBetweenEditable));
                    RaisePropertyChanged(nameof(IsAxisPositionOnTickMarks));
                    RaisePropertyChanged(nameof(IsAxisPositionBetweenTickMarks));
                }
            }
        }
        #endregion
    }
}

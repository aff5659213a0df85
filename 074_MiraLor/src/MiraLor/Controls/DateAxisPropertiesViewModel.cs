/*
 * Backs the properties panel for a date axis on top of BaseAxisPropertiesViewModel. Each property
 * reads the axis through _model.chartEditor(), and each write logs an analytics action and then
 * goes through _model.changeChart. After a write it raises notifications for the property and for
 * the flags that depend on it, such as the NotAuto flags that show whether a bound or unit is set
 * by hand. It also raises CrossesValue, which falls back to the lower bound. Reset commands return
 * a bound or unit to automatic. The crossing mode is spread over three radio-style booleans whose
 * getters derive one mode from hasCrossesAtValue and the crosses type.
 */
using System.Windows;
using System.Windows.Input;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
    public class DateAxisPropertiesViewModel : BaseAxisPropertiesViewModel, IBoundsProperties, IDateUnitsProperties, IUnitsProperties, ICrossesProperties, IAxisPositionProperties
    {
        public DateAxisPropertiesViewModel(ChartPropertiesViewModel model, ChartElementInformation info)
            : base(model, info)
        {
        }

        public override string MajorGridlinesLabel => OfficeStrings.ChartGridlinesVMajorLabel;

        public override string MinorGridlinesLabel => OfficeStrings.ChartGridlinesVMinorLabel;

        #region IAxisPositionProperties implementation
        /// <summary>
        /// With no editor, crossing between is reported as unsupported.
        /// </summary>
        public bool IsCrossBetweenSupported => _model.chartEditor()?.supportsCrossesBetween() ?? false;

        public bool IsCrossBetweenEditable => _model.chartEditor()?.canChangeCrossesBetween() ?? false;

        /// <summary>
        /// Radio pair: on tick marks maps to CrossBetween.midCat and between maps to
        /// CrossBetween.between. Only a true assignment acts; false is ignored. Both flags are
        /// raised so that the other radio refreshes. With no editor the getter compares null with
        /// midCat and returns false.
        /// </summary>
        public bool IsAxisPositionOnTickMarks
        {
            get { return _model.chartEditor()?.getCrossBetween() == CrossBetween.midCat; }
            set
            {
                if (value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossBetween(CrossBetween.midCat); }, true);
                    RaisePropertyChanged("IsAxisPositionOnTickMarks");
                    RaisePropertyChanged("IsAxisPositionBetweenTickMarks");
                }
            }
        }

        public bool IsAxisPositionBetweenTickMarks
        {
            get { return _model.chartEditor()?.getCrossBetween() == CrossBetween.between; }
            set
            {
                if (value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossBetween(CrossBetween.between); }, true);
                    RaisePropertyChanged("IsAxisPositionOnTickMarks");
                    RaisePropertyChanged("IsAxisPositionBetweenTickMarks");
                }
            }
        }
        #endregion

        #region IBoundsProperties implementation
        public bool SupportsBounds => IsNotChartEx;

        /// <summary>
        /// No parsing or equality check happens here; the raw string goes to the editor.
        /// CrossesValue is raised because it shows the lower bound whenever the crossing is not
        /// custom.
        /// </summary>
        public string MinimumBound
        {
            get { return _model.chartEditor()?.getAxisLowerBoundString() ?? ""; }
            set
            {
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                _model.changeChart(delegate { _model.chartEditor()?.setAxisLowerBoundString(value); }, true);
                RaisePropertyChanged("MinimumBound");
                RaisePropertyChanged("IsMinimumBoundNotAuto");
                RaisePropertyChanged("CrossesValue");
            }
        }

        /// <summary>
        /// With no editor, ?? true treats the bound as automatic, so this reports false.
        /// </summary>
        public bool IsMinimumBoundNotAuto => !(_model.chartEditor()?.hasAutoLowerBound() ?? true);

        /// <summary>
        /// Each read of the property builds a new DelegateCommand instance.
        /// </summary>
        public ICommand ResetMinimumBoundCommand => new DelegateCommand(delegate ()
        {
            ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
            _model.changeChart(delegate { _model.chartEditor()?.resetAxisLowerBound(); }, true);
            RaisePropertyChanged("MinimumBound");
            RaisePropertyChanged("IsMinimumBoundNotAuto");
            RaisePropertyChanged("CrossesValue");
        });

        /// <summary>
        /// Unlike MinimumBound, this does not raise CrossesValue, because CrossesValue never reads
        /// the upper bound.
        /// </summary>
        public string MaximumBound
        {
            get { return _model.chartEditor()?.getAxisUpperBoundString() ?? ""; }
            set
            {
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                _model.changeChart(delegate { _model.chartEditor()?.setAxisUpperBoundString(value); }, true);
                RaisePropertyChanged("MaximumBound");
                RaisePropertyChanged("IsMaximumBoundNotAuto");
            }
        }

        public bool IsMaximumBoundNotAuto => !(_model.chartEditor()?.hasAutoUpperBound() ?? true);

        public ICommand ResetMaximumBoundCommand => new DelegateCommand(delegate ()
        {
            ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
            _model.changeChart(delegate { _model.chartEditor()?.resetAxisUpperBound(); }, true);
            RaisePropertyChanged("MaximumBound");
            RaisePropertyChanged("IsMaximumBoundNotAuto");
        });
        #endregion

        #region IUnitsProperties
        public bool SupportsUnits => IsNotChartEx;

        /// <summary>
        /// With no editor, null + "" gives an empty string; otherwise the number is formatted with
        /// the current culture. In the setter, text that double.TryParse rejects under the current
        /// culture, such as "abc", changes nothing and raises no notification. In en-US, "2.5" is
        /// written as 2.5.
        /// </summary>
        public string MajorUnit
        {
            get
            {
                return _model.chartEditor()?.getAxisMajorUnits() + ""; 
            }
            set
            {
                double majorUnits;
                if (double.TryParse(value, out majorUnits))
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setAxisMajorUnits(majorUnits); }, true);
                    RaisePropertyChanged("MajorUnit");
                    RaisePropertyChanged("IsMajorUnitNotAuto");
                }
            }
        }

        public bool IsMajorUnitNotAuto => !(_model.chartEditor()?.hasAutoMajorUnits() ?? true);

        /// <summary>
        /// Refreshes MajorTimeUnit as well as the numeric unit and its NotAuto flag.
        /// </summary>
        public ICommand ResetMajorUnitCommand => new DelegateCommand(delegate ()
        {
            ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
            _model.changeChart(delegate { _model.chartEditor()?.resetAxisMajorUnits(); }, true);
            RaisePropertyChanged("MajorUnit");
            RaisePropertyChanged("MajorTimeUnit");
            RaisePropertyChanged("IsMajorUnitNotAuto");
        });

        public string MinorUnit
        {
            get
            {
                return _model.chartEditor()?.getAxisMinorUnits() + "";
            }
            set
            {
                double minorUnits;
                if (double.TryParse(value, out minorUnits))
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setAxisMinorUnits(minorUnits); }, true);
                    RaisePropertyChanged("MinorUnit");
                    RaisePropertyChanged("IsMinorUnitNotAuto");
                }
            }
        }

        public bool IsMinorUnitNotAuto => !(_model.chartEditor()?.hasAutoMinorUnits() ?? true);

        public ICommand ResetMinorUnitCommand => new DelegateCommand(delegate ()
        {
            ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
            _model.changeChart(delegate { _model.chartEditor()?.resetAxisMinorUnits(); }, true);
            RaisePropertyChanged("MinorUnit");
            RaisePropertyChanged("MinorTimeUnit");
            RaisePropertyChanged("IsMinorUnitNotAuto");
        });
        #endregion

        #region IDateUnitsProperties
        /// <summary>
        /// Falls back to TimeUnit.days when there is no editor. The setter always writes, without
        /// comparing against the current value.
        /// </summary>
        public TimeUnit BaseTimeUnit
        {
            get { return _model.chartEditor()?.getAxisBaseTimeUnits() ?? TimeUnit.days; }
            set
            {
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                _model.changeChart(delegate { _model.chartEditor()?.setAxisBaseTimeUnits(value); }, true);
                // IsBaseUnitNotAuto is raised here, as in the reset command.
                RaisePropertyChanged("BaseTimeUnit");
                RaisePropertyChanged("IsBaseUnitNotAuto");
            }
        }

        public bool IsBaseUnitNotAuto => !(_model.chartEditor()?.hasAutoBaseUnits() ?? true);

        public ICommand ResetBaseUnitCommand => new DelegateCommand(delegate ()
        {
            ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
            _model.changeChart(delegate { _model.chartEditor()?.resetAxisBaseUnit(); }, true);
            RaisePropertyChanged("BaseTimeUnit");
            RaisePropertyChanged("IsBaseUnitNotAuto");
        });

        /// <summary>
        /// The setter refreshes only MajorTimeUnit, not MajorUnit or IsMajorUnitNotAuto.
        /// </summary>
        public TimeUnit MajorTimeUnit
        {
            get { return _model.chartEditor()?.getAxisMajorTimeUnits() ?? TimeUnit.days; }
            set
            {
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                _model.changeChart(delegate { _model.chartEditor()?.setAxisMajorTimeUnits(value); }, true);
                RaisePropertyChanged("MajorTimeUnit");
            }
        }

        public TimeUnit MinorTimeUnit
        {
            get { return _model.chartEditor()?.getAxisMinorTimeUnits() ?? TimeUnit.days; }
            set
            {
                ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                _model.changeChart(delegate { _model.chartEditor()?.setAxisMinorTimeUnits(value); }, true);
                RaisePropertyChanged("MinorTimeUnit");
            }
        }
        #endregion

        #region ICrossesProperties implementation
        /// <summary>
        /// Trace: a custom crossing value gives false. Otherwise, when a crosses type is present,
        /// the result is true only for autoZero. With neither a value nor a type, the getter
        /// returns true. Example: type max and no value gives false here and true in
        /// IsCrossesMaximum. Only a true assignment acts.
        /// </summary>
        public bool IsCrossesAuto
        {
            get
            {
                if (!(_model.chartEditor()?.hasCrossesAtValue() ?? false))
                {
                    if (_model.chartEditor()?.hasCrossesType() ?? false)
                        return _model.chartEditor()?.getCrossesType() == CrossesType.autoZero;
                    else
                        return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossesType(CrossesType.autoZero); }, true);
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Before the switch IsCrossesCustom is false, so CrossesValue returns the lower-bound
        /// string. Switching to custom therefore writes the current lower bound as the starting
        /// crossing value.
        /// </summary>
        public bool IsCrossesCustom
        {
            get { return _model.chartEditor()?.hasCrossesAtValue() ?? false; }
            set
            {
                if (value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossesAtValueString(CrossesValue); }, true);
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// True only when there is no custom value and the crosses type is max.
        /// </summary>
        public bool IsCrossesMaximum
        {
            get
            {
                if (!(_model.chartEditor()?.hasCrossesAtValue() ?? false) &&
                    (_model.chartEditor()?.hasCrossesType() ?? false))
                    return _model.chartEditor()?.getCrossesType() == CrossesType.max;
                else
                    return false;
            }
            set
            {
                if (value)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossesType(CrossesType.max); }, true);
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Any orientation other than the enum's default value selects the horizontal label.
        /// </summary>
        public override string CrossesLabel
        {
            get
            {
                if (AxisOrientationInfo != default(ChartElementInformation.Orientation))
                    return OfficeStrings.ChartCrossesHorizontalLabel;
                else
                    return OfficeStrings.ChartCrossesVerticalLabel;
            }
        }

        /// <summary>
        /// Raises all three mode flags and the value together, since each crossing write can change
        /// any of them.
        /// </summary>
        private void NotifyCrossesPropertiesChanged()
        {
            RaisePropertyChanged("IsCrossesAuto");
            RaisePropertyChanged("IsCrossesCustom");
            RaisePropertyChanged("IsCrossesMaximum");
            RaisePropertyChanged("CrossesValue");
        }

        /// <summary>
        /// The getter shows the lower bound unless the crossing is custom. The setter ignores a
        /// value equal to the one shown, so typing the current lower bound while in auto or maximum
        /// mode changes nothing.
        /// </summary>
        public string CrossesValue
        {
            get
            {
                if (IsCrossesCustom == false)
                    return _model.chartEditor()?.getAxisLowerBoundString();
                else
                    return _model.chartEditor()?.getCrossesAtValueString();
            }
            set
            {
                if (value != CrossesValue)
                {
                    ChartAnalytics.LogAction("EditAxis", _model.chartEditor()!.getChartType());
                    _model.changeChart(delegate { _model.chartEditor()?.setCrossesAtValueString(value); }, true);
                    NotifyCrossesPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// With no editor, crossing is reported as unsupported.
        /// </summary>
        public bool IsCrossesSupported => _model.chartEditor()?.supportsCrosses() ?? false;
        #endregion
    }
}

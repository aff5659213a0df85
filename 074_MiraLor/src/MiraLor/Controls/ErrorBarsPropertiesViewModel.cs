/*
 * Edits a chart's error bars through the chart editor that the parent ChartPropertiesViewModel
 * supplies, and exposes the type, end caps, value type and one string value per value type for
 * binding. The chart editor holds the live value for the current value type. Three remembered
 * fields keep a value for each type, so switching type restores the last number entered for it.
 * Each edit is logged, applied inside a changeChart callback and then announced with a property
 * change.
 */
using System;
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
    /// <summary>
    /// Provide properties for handling error bars for all series in chart
    /// </summary>
    public class ErrorBarsPropertiesViewModel : ViewModelBase
    {
        // Private
        private ChartPropertiesViewModel _model;
        private readonly string _headerString;

        /// <summary>
        /// Remembered value per value type, seeded with the editor's defaults and updated by the
        /// matching string property; the one for the new type is written to the chart when
        /// ValueType changes.
        /// </summary>
        private double _percentageValue;
        private double _stdDevValue;
        private double _fixedValue;

        public string HeaderString
        {
            get
            {
                return _headerString;
            }
        }
        public ErrorBarsPropertiesViewModel( ChartPropertiesViewModel model, ChartElementInformation info)
        {
            _model = model;
            // X error bars get the horizontal header string and all others the vertical one.
            _headerString = info.isXErrorBar() ? OfficeStrings.ChartHErrorBar : OfficeStrings.ChartVErrorBar;

            _percentageValue = _model.chartEditor().getDefaultErrorBarsValueForType(ErrorBarValueType.percentage);
            _stdDevValue = _model.chartEditor().getDefaultErrorBarsValueForType(ErrorBarValueType.stdDev);
            _fixedValue = _model.chartEditor().getDefaultErrorBarsValueForType(ErrorBarValueType.fixedVal);

            NotifyPropertyChanged(nameof(ErrorBarType));
            NotifyPropertyChanged(nameof(ShowEndCaps));
        }

        public ErrorBarType ErrorBarType
        {
            get
            {
                return _model.chartEditor().getErrorBarsType();
            }
            set
            {
                // Comparing with the live type skips logging and the chart change when the value
                // is unchanged.
                if(value != ErrorBarType)
                {
                    ChartAnalytics.LogAction("EditErrorBars", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor()?.setErrorBarsType(value); });
                    RaisePropertyChanged("ErrorBarType");
                }
            }
        }

        public bool ShowEndCaps
        {
            get
            {
                // The editor stores a no-end-cap flag, so both getter and setter invert it:
                // setting ShowEndCaps to true writes false.
                return !_model.chartEditor().getErrorBarsNoEndCap();
            }
            set
            {
                if (value != ShowEndCaps)
                {
                    ChartAnalytics.LogAction("EditErrorBars", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor()?.setErrorBarsNoEndCap(!value); });
                    RaisePropertyChanged("ShowEndCaps");
                }
            }
        }

        public ErrorBarValueType ValueType
        {
            get
            {
                return _model.chartEditor().getErrorBarsValueType();
            }
            set
            {
                if (value != ValueType)
                {
                    ChartAnalytics.LogAction("EditErrorBars", _model.chartEditor().getChartType());
                    // The new type and that type's remembered value are set in one changeChart
                    // callback, so switching from percentage to fixed writes _fixedValue as the
                    // chart value along with the type.
                    _model.changeChart(() =>
                    {
                        _model.chartEditor()?.setErrorBarsValueType(value);
                        UpdateValueBasedOnType(value);
                    });
                    RaisePropertyChanged("ValueType");
                }
            }
        }

        private void UpdateValueBasedOnType( ErrorBarValueType valueType )
        {
            // Value types outside these three cases leave the chart value unchanged.
            switch (valueType)
            {
                case ErrorBarValueType.fixedVal:
                    _model.chartEditor().setErrorBarsValue(_fixedValue);
                    break;
                case ErrorBarValueType.percentage:
                    _model.chartEditor().setErrorBarsValue(_percentageValue);
                    break;
                case ErrorBarValueType.stdDev:
                    _model.chartEditor().setErrorBarsValue(_stdDevValue);
                    break;
            }
        }

        /// <summary>
        /// Input that does not parse, is negative or equals both the remembered and the live value
        /// is ignored; for example "-2" or "abc" leaves both the field and the chart unchanged.
        /// Zero is accepted.
        /// </summary>
        private void UpdateValue( string input, ref double backingField, string propertyName)
        {
            // Accepted input goes both into the remembered field and, through ErrorBarValue, to
            // the chart editor; with field 5, chart 3 and input "5", the test passes and 5 is
            // pushed to the chart.
            if (double.TryParse(input, out double newValue))
            {
                if (newValue >= 0.0 && (newValue != backingField || newValue != ErrorBarValue))
                {
                    backingField = newValue;
                    ErrorBarValue = newValue;
                    NotifyPropertyChanged(propertyName);
                }
            }
        }

        public string FixedValue
        {
            get
            {
                // Shows the live chart value while fixed values are the active type and the
                // remembered one otherwise; with percentage active, chart value 10 and _fixedValue
                // 1, FixedValue reads "1" and PercentageValue "10".
                return (ValueType == ErrorBarValueType.fixedVal ? ErrorBarValue : _fixedValue).ToString();
            }
            set
            {
                UpdateValue(value, ref _fixedValue, nameof(FixedValue));
            }
        }
        public string PercentageValue
        {
            get
            {
                return (ValueType == ErrorBarValueType.percentage ? ErrorBarValue : _percentageValue).ToString();
            }
            set
            {
                UpdateValue(value, ref _percentageValue, nameof(PercentageValue));
            }
        }
        public string StdDevValue
        {
            get
            {
                return (ValueType == ErrorBarValueType.stdDev ? ErrorBarValue : _stdDevValue).ToString();
            }
            set
            {
                UpdateValue(value, ref _stdDevValue, nameof(StdDevValue));
            }
        }
        /// <summary>
        /// Live value read from the chart editor; its setter is used only by UpdateValue.
        /// </summary>
        private double ErrorBarValue
        {
            get
            {
                return _model.chartEditor().getErrorBarsValue();
            }
            set
            {
                // Setting the current value again skips logging and the chart change.
                if (value != ErrorBarValue)
                {
                    ChartAnalytics.LogAction("EditErrorBars", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor()?.setErrorBarsValue(value); });
                    RaisePropertyChanged("ErrorBarValue");
                }
            }
        }
    }
}

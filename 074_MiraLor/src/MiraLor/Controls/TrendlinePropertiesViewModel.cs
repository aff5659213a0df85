/*
 * Edits a chart's trendline through the parent view model's chart editor, exposing its type,
 * period, order, names, forecasts, equation and R-squared display, and intercept for binding. The
 * constructor caches the allowed types, maximum period, names, type, forecasts and intercept.
 * Period, order, the custom-name flag, equation, R-squared and the intercept flag are read live on
 * each get. Setters compare with the current value, log the edit and apply it inside a changeChart
 * callback. For cached values they then read the result back from the editor before raising
 * notifications, so the cache holds what the editor kept rather than what was typed.
 */
using System;
using System.Linq;
using DocumentLibrary;

namespace MiraLor.Controls
{
    /// <summary>
    /// Provide properties for handling trendlines for all series in chart
    /// </summary>
    public class TrendlinePropertiesViewModel : ViewModelBase
    {
        private ChartPropertiesViewModel _model;
        private ChartElementId _id;
        /// <summary>
        /// Trendline types the data allows, read once at construction; the is...Allowed flags and
        /// the TrendlineType setter test against it, and nothing here reassigns it.
        /// </summary>
        private TrendlineTypeVector _allowedTypes;
        private UInt32 _maxPeriods;
        /// <summary>
        /// Reassigned only in the TrendlineType setter, because the automatic name is read back
        /// after each type change.
        /// </summary>
        private string _trendlineAutomaticName;

        // Cached values
        private TrendlineType _type;
        private string _trendlineCustomName;
        private double _forward;
        private double _backward;
        /// <summary>
        /// Cached intercept; removing the intercept leaves it in place so HasIntercept can restore
        /// it, and the InterceptValue getter turns a zero into 1.0 for exponential trendlines.
        /// </summary>
        private double _interceptValue;

        public TrendlinePropertiesViewModel(ChartPropertiesViewModel model, ChartElementId id)
        {
            _model = model;
            _id = id;
            _allowedTypes = model.chartEditor().getPossibleTrendlineTypesForData();

            _maxPeriods = model.chartEditor().getMaxTrendlinePeriod();
            _trendlineAutomaticName = model.chartEditor().getTrendlineAutomaticName();

            _trendlineCustomName = model.chartEditor().getTrendlineCustomName();
            _type = model.chartEditor().getTrendlineType();

            _forward = model.chartEditor().getTrendlineForward();
            _backward = model.chartEditor().getTrendlineBackward();

            _interceptValue = model.chartEditor().getTrendlineIntercept();
        }

        public UInt32 MaxPeriods
        {
            get
            {
                return _maxPeriods;
            }
        }

        /// <summary>
        /// Each of these flags tests whether one type is in _allowedTypes.
        /// </summary>
        public bool isPowerAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.power);
            }
        }
        public bool isExponentialAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.exp);
            }
        }

        public bool isLinearAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.linear);
            }
        }

        public bool isLogarithmicAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.log);
            }
        }

        public bool isPolynomialAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.poly);
            }
        }

        public bool isMovingAverageAllowed
        {
            get
            {
                return _allowedTypes.Contains(TrendlineType.movingAvg);
            }
        }

        public TrendlineType TrendlineType
        {
            get
            {
                return _type;
            }
            set
            {
                // Types outside _allowedTypes are ignored, so a type the data does not allow is
                // never sent to the editor.
                if ((value != TrendlineType) &&
                    _allowedTypes.Contains(value))
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlineType(value); });

                    // notify View
                    _type = _model.chartEditor().getTrendlineType();
                    _trendlineAutomaticName = _model.chartEditor().getTrendlineAutomaticName();

                    NotifyPropertyChanged(nameof(TrendlineType));
                    NotifyPropertyChanged(nameof(TrendlineAutoName));
                    // These properties depend on the type, so they are announced too;
                    // InterceptValue is included because its getter treats exponential trendlines
                    // specially.
                    NotifyPropertyChanged(nameof(TrendlineCanForewardForecast));
                    NotifyPropertyChanged(nameof(TrendlineCanBackwardForecast));
                    NotifyPropertyChanged(nameof(SupportsEquationsAndRSquared));
                    NotifyPropertyChanged(nameof(SupportsIntercept));
                    NotifyPropertyChanged(nameof(InterceptValue));
                }
            }
        }

        public UInt32 TrendlinePeriod
        {
            get
            {
                // Period and order are read from the editor on every get, so they need no cache
                // refresh after a change.
                return _model.chartEditor().getTrendlinePeriod();
            }
            set
            {
                if (value != TrendlinePeriod)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlinePeriod(value); });

                    // notify View
                    NotifyPropertyChanged(nameof(TrendlinePeriod));
               }
            }
        }

        public UInt32 TrendlineOrder
        {
            get
            {
                return _model.chartEditor().getTrendlineOrder();
            }
            set
            {
                if (value != TrendlineOrder)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlineOrder(value); });

                    // notify View
                    NotifyPropertyChanged(nameof(TrendlineOrder));
                }
            }
        }

        public string TrendlineAutoName
        {
            get
            {
                return _trendlineAutomaticName;
            }
        }
        public bool TrendlineHasAutoName
        {
            get
            {
                // Auto name and custom name are one flag seen from two sides; setting
                // TrendlineHasAutoName to false sets TrendlineHasCustomName to true through its
                // setter.
                return (!TrendlineHasCustomName);
            }
            set
            {
               TrendlineHasCustomName = !value;
            }
        }

        public string TrendlineCustomName
        {
            get
            {
                return _trendlineCustomName;
            }
            set
            {
                if (value != TrendlineCustomName)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlineCustomName(value); });

                    // notify View
                    _trendlineCustomName = _model.chartEditor().getTrendlineCustomName();
                    NotifyPropertyChanged(nameof(TrendlineCustomName));
                }
            }
        }

        public bool TrendlineHasCustomName
        {
            get
            {
                return _model.chartEditor().hasCustomTrendlineName();
            }
            set
            {
                if (value != TrendlineHasCustomName)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    // Turning the custom name on writes the cached custom name back, so a name
                    // that was set and later removed returns; turning it off removes it from the
                    // chart but leaves the cache.
                    if (value)
                    {
                        _model.changeChart(() => { _model.chartEditor().setTrendlineCustomName(TrendlineCustomName); });
                    }
                    else
                    {
                        _model.changeChart(() => { _model.chartEditor().removeTrendlineCustomName(); });
                    }

                    // notify View
                    NotifyPropertyChanged(nameof(TrendlineHasCustomName));
                    // TrendlineHasAutoName is derived from this flag, so it is announced too.
                    NotifyPropertyChanged(nameof(TrendlineHasAutoName));
                }
            }
        }

        public bool TrendlineCanForewardForecast
        {
            get
            {
                return _model.chartEditor().canTrendlineSetForward();
            }
        }

        public bool TrendlineCanBackwardForecast
        {
            get
            {
                return _model.chartEditor().canTrendlineSetBackward();
            }
        }

        public string TrendlineForwardForecast
        {
            get
            {
                return _forward.ToString();
            }
            set
            {
                double newValue;

                if (double.TryParse(value, out newValue))
                {
                    // Negative, unparsable or unchanged input is dropped without logging, so "-1"
                    // or "x" leaves the forecast as it was; the accepted value is then read back
                    // from the editor.
                    if ((newValue >= 0.0) &&
                        (newValue != _forward))
                    {
                        ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                        _model.changeChart(() => { _model.chartEditor().setTrendlineForward(newValue); });

                        // notify View
                        _forward = _model.chartEditor().getTrendlineForward();
                        NotifyPropertyChanged(nameof(TrendlineForwardForecast));
                    }
                }
            }
        }

        public string TrendlineBackwardForecast
        {
            get
            {
                return _backward.ToString();
            }
            set
            {
                double newValue;

                if (double.TryParse(value, out newValue))
                {
                    // Same rules as the forward forecast: it must parse, be zero or more and
                    // differ from the cached value.
                    if ((newValue >= 0.0) &&
                        (newValue != _backward))
                    {
                        ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                        _model.changeChart(() => { _model.chartEditor().setTrendlineBackward(newValue); });

                        // notify View
                        _backward = _model.chartEditor().getTrendlineBackward();
                        NotifyPropertyChanged(nameof(TrendlineBackwardForecast));
                    }

                }
            }
        }

        public bool SupportsEquationsAndRSquared
        {
            get
            {
                // Only moving averages lack equation and R-squared display; every other type,
                // allowed or not, yields true.
                return TrendlineType != TrendlineType.movingAvg;
            }
        }
        public bool Equation
        {
            get
            {
                return _model.chartEditor().getTrendlineDisplayEquation();
            }
            set
            {
                if (value != Equation)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlineDisplayEquation(value); });

                    // notify View
                    NotifyPropertyChanged(nameof(Equation));
                }

            }
        }
        public bool RSquared
        {
            get
            {
                return _model.chartEditor().getTrendlineDisplayRSquared();
            }
            set
            {
                if (value != RSquared)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    _model.changeChart(() => { _model.chartEditor().setTrendlineDisplayRSquared(value); });

                    // notify View
                    NotifyPropertyChanged(nameof(RSquared));
                }

            }
        }

        public bool SupportsIntercept
        {
            get
            {
                return _model.chartEditor().supportsTrendlineIntercept();
            }
        }

        public bool HasIntercept
        {
            get
            {
                return _model.chartEditor().hasTrendlineIntercept();
            }
            set
            {
                if (value != HasIntercept)
                {
                    ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                    // Enabling writes the cached intercept back, so a value entered earlier is
                    // restored, or 1.0 for an exponential trendline whose cached zero was replaced
                    // by the InterceptValue getter; disabling leaves the cache untouched.
                    if (value)
                    {
                        _model.changeChart(() => { _model.chartEditor().setTrendlineIntercept(_interceptValue); });
                    }
                    else
                    {
                        _model.changeChart(() => { _model.chartEditor().removeTrendlineIntercept(); });
                    }

                    // notify View
                    NotifyPropertyChanged(nameof(HasIntercept));
                }

            }
        }

        public string InterceptValue
        {
            get
            {
                // Reading this property changes _interceptValue: an exponential trendline with
                // intercept 0 shows "1", and a later HasIntercept = true then writes 1.
                if ((TrendlineType == TrendlineType.exp) &&
                    (_interceptValue == 0.0))
                {
                    _interceptValue = 1.0;
                }
                return _interceptValue.ToString();
            }
            set
            {
                double newValue;

                if (double.TryParse(value, out newValue))
                {
                    // The editor decides through canSetTrendlineIntercept which values are valid;
                    // a rejected value is dropped and the old value stays shown.
                    if ((newValue != _interceptValue) &&
                        _model.chartEditor().canSetTrendlineIntercept(newValue))
                    {
                        ChartAnalytics.LogAction("EditTrendline", _model.chartEditor().getChartType());
                        _model.changeChart(() => { _model.chartEditor().setTrendlineIntercept(newValue); });

                        // notify View
                        _interceptValue = _model.chartEditor().getTrendlineIntercept();
                        NotifyPropertyChanged(nameof(InterceptValue));
                    }
                }
            }
        }
    }
}

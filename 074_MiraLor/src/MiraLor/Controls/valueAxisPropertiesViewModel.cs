/*
 * Exposes the value-axis settings of the current chart to data binding: bounds, major and minor
 * units, logarithmic scale, where the other axis crosses, and display units. Every getter reads
 * live from _model.chartEditor() and falls back to a neutral value when there is no editor, so
 * nothing is cached here. Every setter parses the text, logs an EditAxis action, applies the edit
 * through _model.changeChart, and then raises change notifications for each property whose shown
 * value the edit can affect. A multi-value converter at the end turns an aggregated boolean into
 * Visible or Collapsed.
 */
using System;
using System.Windows.Input;
using System.Globalization;
using QuareFen.Logging;
using MiraLor.Controls;
using MiraLor.Utils.ValueConverters;
using OfficeSuite.Localization.Resources;
using DocLib = DocumentLibrary;

namespace MiraLor.Controls
{
	public class ValueAxisPropertiesViewModel : BaseAxisPropertiesViewModel, IBoundsProperties, IUnitsProperties, ILogarithmicScaleProperties, ICrossesProperties, IDisplayUnitsProperties
	{
		public ValueAxisPropertiesViewModel(ChartPropertiesViewModel model, DocLib.ChartElementInformation info)
			: base(model, info)
		{
		}

		public bool SupportsBounds
		{
			get { return true; }
		}

		public string MinimumBound
		{
			get
			{
				// Empty text when there is no chart editor.
				return _model.chartEditor()?.getAxisLowerBound().ToString() ?? "";
			}
			set
			{
				double doubleValue;
				// Unparseable text is ignored. The value must stay strictly below the current
				// upper bound: with an upper bound of 100, typing 100 or 150 leaves the chart
				// unchanged.
				if (double.TryParse(value, out doubleValue))
				{
					if (_model.chartEditor() == null || doubleValue >= _model.chartEditor().getAxisUpperBound())
						return;

					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setAxisLowerBound(doubleValue);
					}, true);

					// Both bound texts and the auto flag are re-read, so every field bound to them
					// shows what the editor now reports.
					RaisePropertyChanged("MinimumBound");

					RaisePropertyChanged("MaximumBound");
					RaisePropertyChanged("IsMinimumBoundNotAuto");
				}
			}
		}

		public bool IsMinimumBoundNotAuto
		{
			// With no editor the bound counts as automatic, so this reports false.
			get { return !(_model.chartEditor()?.hasAutoLowerBound() ?? true); }
		}

		public ICommand ResetMinimumBoundCommand
		{
			get
			{
				// Each read of this property builds a new command; running it returns the lower
				// bound to automatic and refreshes the same properties as the setter.
				return new DelegateCommand((_) =>
					{
						ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

						_model.changeChart(() =>
						{
							_model.chartEditor()?.resetAxisLowerBound();
						}, true);

						RaisePropertyChanged("MinimumBound");

						RaisePropertyChanged("MaximumBound");

						RaisePropertyChanged("IsMinimumBoundNotAuto");
					});
			}
		}

		public string MaximumBound
		{
			get { return _model.chartEditor()?.getAxisUpperBound().ToString() ?? ""; }
			set
			{
				double doubleValue;
				// The lifted comparison is false when there is no editor, so nothing happens then.
				// Otherwise the value must exceed the lower bound: with a lower bound of 0, typing
				// -5 or 0 is ignored.
				if (double.TryParse(value, out doubleValue) && doubleValue > _model.chartEditor()?.getAxisLowerBound())
				{
					if (_model.chartEditor() != null && doubleValue <= _model.chartEditor().getAxisLowerBound())
						return;

					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setAxisUpperBound(doubleValue);
					}, true);

					RaisePropertyChanged("MinimumBound");

					RaisePropertyChanged("MaximumBound");
					RaisePropertyChanged("IsMaximumBoundNotAuto");
				}
			}
		}

		public bool IsMaximumBoundNotAuto
		{
			get { return !(_model.chartEditor()?.hasAutoUpperBound() ?? true); }
		}

		public ICommand ResetMaximumBoundCommand
		{
			get
			{
				return new DelegateCommand((_) =>
					{
						ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

						_model.changeChart(() =>
						{
							_model.chartEditor()?.resetAxisUpperBound();
						}, true);

						RaisePropertyChanged("MinimumBound");

						RaisePropertyChanged("MaximumBound");

						RaisePropertyChanged("IsMaximumBoundNotAuto");
					});
			}
		}

		public bool SupportsUnits
		{
			// Units are offered only when the axis is not a chart-ex axis, as reported by the base
			// class.
			get { return IsNotChartEx; }
		}

		public string MajorUnit
		{
			get { return _model.chartEditor()?.getAxisMajorUnits().ToString() ?? ""; }
			set
			{
				double doubleValue;
				// Any parseable number is passed to the editor. Both unit texts are refreshed
				// after either one changes.
				if (double.TryParse(value, out doubleValue))
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setAxisMajorUnits(doubleValue);
					}, true);

					RaisePropertyChanged("MajorUnit");

					RaisePropertyChanged("MinorUnit");

					RaisePropertyChanged("IsMajorUnitNotAuto");
				}
			}
		}

		public bool IsMajorUnitNotAuto
		{
			// With no editor the unit counts as automatic, so this reports false.
			get { return !(_model.chartEditor()?.hasAutoMajorUnits() ?? true); }
		}

		public ICommand ResetMajorUnitCommand
		{
			get
			{
				return new DelegateCommand((_) =>
					{
						ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

						_model.changeChart(() =>
						{
							_model.chartEditor()?.resetAxisMajorUnits();
						}, true);

						RaisePropertyChanged("MajorUnit");

						RaisePropertyChanged("MinorUnit");

						RaisePropertyChanged("IsMajorUnitNotAuto");
					});
			}
		}

		public string MinorUnit
		{
			get { return _model.chartEditor()?.getAxisMinorUnits().ToString() ?? ""; }
			set
			{
				double doubleValue;
				if (double.TryParse(value, out doubleValue))
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setAxisMinorUnits(doubleValue);
					}, true);

					RaisePropertyChanged("MajorUnit");

					RaisePropertyChanged("MinorUnit");

					RaisePropertyChanged("IsMinorUnitNotAuto");
				}
			}
		}

		public bool IsMinorUnitNotAuto
		{
			get { return !(_model.chartEditor()?.hasAutoMinorUnits() ?? true); }
		}

		public ICommand ResetMinorUnitCommand
		{
			get
			{
				return new DelegateCommand((_) =>
					{
						ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

						_model.changeChart(() =>
						{
							_model.chartEditor()?.resetAxisMinorUnits();
						}, true);

						RaisePropertyChanged("MajorUnit");

						RaisePropertyChanged("MinorUnit");

						RaisePropertyChanged("IsMinorUnitNotAuto");
					});
			}
		}

		/// <summary>
		/// Gridline option labels for this axis come from the localized horizontal-gridline
		/// strings.
		/// </summary>
		public override string MajorGridlinesLabel
		{
			get { return OfficeStrings.ChartGridlinesHMajorLabel; }
		}

		public override string MinorGridlinesLabel
		{
			get { return OfficeStrings.ChartGridlinesHMinorLabel; }
		}

		public bool IsLogAxis
		{
			get
			{
				// No editor reads as a linear axis.
				return _model.chartEditor()?.isLogScale() ?? false;
			}
			set
			{
				// Setting the current state again does nothing, not even logging.
				if (value == IsLogAxis) return;

				ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

				if (value)
				{
					double baseValue;
					// Turning log scale on reuses the LogBase text. While the axis is still linear
					// that text is "10", so the chart gets base 10.
					if (double.TryParse(LogBase, out baseValue))
					{
						// A base that is not positive or is exactly 1 is replaced by 2.0; NaN also
						// fails the > 0 test and becomes 2.0.
						if (!(baseValue > 0) || baseValue == 1)
						{
							baseValue = 2.0;
						}
						_model.changeChart(() =>
						{
							_model.chartEditor()?.setLogBase(baseValue);
						}, true);
					}
				}
				else
				{
					// Turning log scale off does not consult the base at all.
					_model.changeChart(() =>
					{
						_model.chartEditor()?.removeLogScale();
					}, true);
				}

				RaisePropertyChanged("IsLogAxis");
			}
		}

		public string LogBase
		{
			// Shows "10" while the axis is linear, so the field already holds a usable base for
			// when log scale is turned on.
			get { return IsLogAxis ? _model.chartEditor()?.getLogBase().ToString() : "10"; }
			set
			{
				double baseValue;
				// Only positive bases other than 1 are applied. For anything else, the final
				// notification makes the binding re-read the property and show the stored base
				// again.
				if (double.TryParse(value, out baseValue) && baseValue > 0 && baseValue != 1)
				{
					// Re-entering the current base refreshes the field but skips logging and
					// editing.
					if (_model.chartEditor()?.getLogBase() == baseValue)
					{
						RaisePropertyChanged("LogBase");
						return;
					}

					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setLogBase(baseValue);
					}, true);				
				}

				RaisePropertyChanged("LogBase");
			}
		}

		public bool IsCrossesAuto
		{
			get
			{
				// The three crossing states are read so that at most one is true. A crosses-at
				// value means custom; otherwise a max type means maximum, and no type or autoZero
				// means automatic.
				return !(_model.chartEditor()?.hasCrossesAtValue() ?? false) &&
					(!(_model.chartEditor()?.hasCrossesType() ?? false) ||
					 _model.chartEditor()?.getCrossesType() == DocLib.CrossesType.autoZero);
			}
			set
			{
				// Only true is acted on, as when a radio button is checked; the false that comes
				// from unchecking it is ignored.
				if (!value) return;

				ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

				_model.changeChart(() =>
				{
					_model.chartEditor()?.setCrossesType(DocLib.CrossesType.autoZero);
				}, true);

				NotifyCrossesPropertiesChanged();
			}
		}

		public bool IsCrossesCustom
		{
			get { return _model.chartEditor()?.hasCrossesAtValue() ?? false; }
			set
			{
				if (!value) return;

				ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

				double doubleValue;
				// Switching to custom crossing applies the current CrossesValue text, or 0.0 when
				// that text does not parse.
				if (double.TryParse(CrossesValue, out doubleValue))
				{
					_model.changeChart(() =>
					{
						_model.chartEditor()?.setCrossesAtValue(doubleValue);
					}, true);
				}
				else
				{
					_model.changeChart(() =>
					{
						_model.chartEditor()?.setCrossesAtValue(0.0);
					}, true);
				}

				NotifyCrossesPropertiesChanged();
			}
		}

		public bool IsCrossesMaximum
		{
			get
			{
				return !(_model.chartEditor()?.hasCrossesAtValue() ?? false) &&
					(_model.chartEditor()?.hasCrossesType() ?? false) &&
					_model.chartEditor()?.getCrossesType() == DocLib.CrossesType.max;
			}
			set
			{
				if (!value) return;

				ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

				_model.changeChart(() =>
				{
					_model.chartEditor()?.setCrossesType(DocLib.CrossesType.max);
				}, true);

				NotifyCrossesPropertiesChanged();
			}
		}

		public override string CrossesLabel
		{
			get
			{
				// Without an editor the horizontal label is used. 3D charts get the floor label
				// ahead of any orientation check.
				if (_model.chartEditor() == null)
					return OfficeStrings.ChartCrossesHorizontalLabel;

				if (_model.chartEditor().isSelectedChart3D())
					return OfficeStrings.ChartCrossesFloorLabel;

				return AxisOrientationInfo == DocLib.ChartElementInformation.Orientation.Horizontal ? OfficeStrings.ChartCrossesHorizontalLabel : OfficeStrings.ChartCrossesVerticalLabel;
			}
		}

		/// <summary>
		/// All three crossing states and the value are refreshed together, because each setter can
		/// change which state is true.
		/// </summary>
		private void NotifyCrossesPropertiesChanged()
		{
			RaisePropertyChanged("IsCrossesAuto");
			RaisePropertyChanged("IsCrossesCustom");
			RaisePropertyChanged("IsCrossesMaximum");
			RaisePropertyChanged("CrossesValue");
		}

		public string CrossesValue
		{
			// Shows "0" when there is no editor.
			get { return _model.chartEditor()?.getCrossesAtValue().ToString() ?? "0"; }
			set
			{
				double doubleValue;
				if (double.TryParse(value, out doubleValue))
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setCrossesAtValue(doubleValue);
					}, true);

					NotifyCrossesPropertiesChanged();
				}
			}
		}

		public bool IsCrossesSupported
		{
			// No editor means crossing options are not offered.
			get { return _model.chartEditor()?.supportsCrosses() ?? false; }
		}

		public bool SupportsDisplayUnits
		{
			get { return _model.chartEditor()?.supportsDisplayUnits() ?? false; }
		}

		/// <summary>
		/// Returns the numeric conversion value for a built-in display unit index.
		/// Indices 0–8 are shared between cartesian and chart-ex axes; index 9
		/// is chart-ex only (0.01).
		/// </summary>
		private static double GetBuiltInUnitValue(int unitIndex, bool isChartEx)
		{
			// Worked values: index 4 gives 1000000. Index 9 gives 0.01 only for chart-ex axes, and
			// any other unknown index falls back to 100.
			switch (unitIndex)
			{
				case 0: return 100.0;            // Hundreds
				case 1: return 1000.0;           // Thousands
				case 2: return 10000.0;          // TenThousands
				case 3: return 100000.0;         // HundredThousands
				case 4: return 1000000.0;        // Millions
				case 5: return 10000000.0;       // TenMillions
				case 6: return 100000000.0;      // HundredMillions
				case 7: return 1000000000.0;     // Billions
				case 8: return 1000000000000.0;  // Trillions
				default:
					if (isChartEx && unitIndex == 9)
						return 0.01;             // chart-ex only
					return 100.0;
			}
		}

		/// <summary>
		/// Sets the built-in display unit on the chart axis, dispatching between the
		/// legacy <see cref="DocLib.IChartEditor.setBuiltInDisplayUnits"/> and the
		/// chart-extension <see cref="DocLib.IChartEditor.setBuiltInDisplayUnitsEx"/>
		/// variants based on <see cref="IsChartEx"/>.
		/// </summary>
		private void SetBuiltInUnit(int UnitIndex)
		{
			ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

			// The same integer is cast to AxisUnit or to BuiltInUnit, whichever matches the axis
			// kind.
			if (IsChartEx)
			{
				_model.changeChart(() =>
				{
					_model.chartEditor()?.setBuiltInDisplayUnitsEx((DocLib.AxisUnit)UnitIndex);
				}, true);
			}
			else
			{
				_model.changeChart(() =>
				{
					_model.chartEditor()?.setBuiltInDisplayUnits((DocLib.BuiltInUnit)UnitIndex);
				}, true);
			}

			// CustomUnit is refreshed too, because while a built-in unit is in use its text shows
			// that unit's numeric value.
			RaisePropertyChanged("BuiltInUnit");
			RaisePropertyChanged("CustomUnit");
		}

		public int BuiltInUnit
		{
		get
			{
				// Returns 0 both without an editor and when no built-in unit of either kind is
				// set, so the selector then shows the first entry.
				if (_model.chartEditor() == null)
					return 0;

				if (!_model.chartEditor().hasBuiltInDisplayUnits() && !_model.chartEditor().hasBuiltInDisplayUnitsEx())
					return 0;

				return IsChartEx ?
					(int)_model.chartEditor().getBuiltInDisplayUnitsEx() :
					(int)_model.chartEditor().getBuiltInDisplayUnits();
			}

			set
			{
				SetBuiltInUnit(value);
			}
		}

		public string CustomUnit
		{
			get
			{
				// Uses the current culture both here and in the setter's parse, so the displayed
				// text and the parsed text agree on separators.
				if (IsUsingCustomDisplayUnits && _model.chartEditor() != null)
				{
					return _model.chartEditor().getCustomDisplayUnits().ToString(CultureInfo.CurrentCulture);
				}

				// When showing a built-in preset, reflect the actual numeric value in the edit field
				if (IsUsingBuiltInDisplayUnits)
				{
					// For example, built-in index 1 shows "1000" in the edit field.
					return GetBuiltInUnitValue(BuiltInUnit, IsChartEx).ToString(CultureInfo.CurrentCulture);
				}

				return "100";
			}

			set
			{
				double doubleValue;
				// The text is compared with the current display first, so committing unchanged
				// text neither logs nor edits. Parsing accepts current-culture thousands
				// separators: "1,500" gives 1500 in an English culture. Zero and negative values
				// are rejected.
				if (value != CustomUnit && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands,  CultureInfo.CurrentCulture, out doubleValue) && doubleValue > 0)
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					_model.changeChart(() =>
					{
						_model.chartEditor()?.setCustomDisplayUnits(doubleValue);
					}, true);

					RaisePropertyChanged("CustomUnit");
				}
			}
		}

		public bool ShowDisplayUnitsLabel
		{
			get
			{
				return _model.chartEditor()?.hasDisplayUnitsLabel() ?? false;
			}

			set
			{
				// Only a real change is logged and applied.
				if (value != ShowDisplayUnitsLabel)
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					if (value)
					{
						_model.changeChart(() =>
						{
							_model.chartEditor()?.showDisplayUnitsLabel();
						}, true);
					}
					else
					{
						_model.changeChart(() =>
						{
							_model.chartEditor()?.hideDisplayUnitsLabel();
						}, true);
					}

					RaisePropertyChanged("ShowDisplayUnitsLabel");
				}
			}
		}

		public bool IsUsingBuiltInDisplayUnits
		{
			get
			{
				// No editor counts as built-in, because there are then no custom units.
				return !(_model.chartEditor()?.hasCustomDisplayUnits() ?? false);
			}
		set
		{
			if (value == IsUsingBuiltInDisplayUnits)
				return;

			// Switching to built-in reapplies the index that BuiltInUnit currently reports.
			// Setting false changes nothing in the chart here and only re-raises the
			// notifications.
			if (value)
				SetBuiltInUnit(BuiltInUnit); // Apply the (possibly last-changed) built-in unit

			RaisePropertyChanged("CustomUnit");
			RaisePropertyChanged("IsUsingCustomDisplayUnits");
			RaisePropertyChanged("IsUsingBuiltInDisplayUnits");
			RaisePropertyChanged("HasDisplayUnits");
		}
		}

		public bool IsUsingCustomDisplayUnits
		{
			get
			{
				return _model.chartEditor()?.hasCustomDisplayUnits() ?? false;
			}
		set
		{
			if (value == IsUsingCustomDisplayUnits)
				return;

			// Switching to custom seeds the value from the CustomUnit text, which at this point
			// shows the built-in unit's number, for example 1000 for index 1. Text that does not
			// parse falls back to 100.
			if (value)
			{
				ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

				double doubleValue;
				double customUnit = double.TryParse(CustomUnit, NumberStyles.Float | NumberStyles.AllowThousands,
					CultureInfo.CurrentCulture, out doubleValue) ? doubleValue : 100.0;

				_model.changeChart(() =>
				{
					_model.chartEditor()?.setCustomDisplayUnits(customUnit);
				}, true);
			}

			RaisePropertyChanged("CustomUnit");
			RaisePropertyChanged("IsUsingCustomDisplayUnits");
			RaisePropertyChanged("IsUsingBuiltInDisplayUnits");
			RaisePropertyChanged("HasDisplayUnits");
		}
		}

		public bool HasDisplayUnits
		{
			get
			{
				// Custom units take precedence; otherwise the built-in check matches the axis
				// kind.
				if (_model.chartEditor() == null)
					return false;

				if (_model.chartEditor().hasCustomDisplayUnits())
					return true;

				return IsChartEx ?
					_model.chartEditor().hasBuiltInDisplayUnitsEx() :
					_model.chartEditor().hasBuiltInDisplayUnits();
			}

			set
			{
				if (value != HasDisplayUnits)
				{
					ChartAnalytics.LogAction("EditAxis", _model.chartEditor().getChartType());

					if (value)
					{
						// When no units are set, IsUsingBuiltInDisplayUnits reads true and
						// BuiltInUnit reads 0, so turning display units on applies the first
						// built-in unit.
						if (IsUsingBuiltInDisplayUnits)
						{
							SetBuiltInUnit(BuiltInUnit); // Apply the (possibly last-changed) built-in unit
						}
						else if (IsUsingCustomDisplayUnits)
						{
							double doubleValue;
							double customUnit = double.TryParse(CustomUnit, NumberStyles.Float | NumberStyles.AllowThousands,
							CultureInfo.CurrentCulture, out doubleValue) ? doubleValue : 100.0;

							_model.changeChart(() =>
							{
							_model.chartEditor()?.setCustomDisplayUnits(customUnit);
							}, true);
						}
					}
					else
					{
						// Turning display units off leaves the removal to the editor.
						_model.changeChart(() =>
						{
							_model.chartEditor()?.removeDisplayUnits();
						}, true);
					}

					// The label visibility and both unit modes are refreshed along with the units
					// themselves, because all of them read from the state this setter just
					// changed.
					RaisePropertyChanged("HasDisplayUnits");
					RaisePropertyChanged("ShowDisplayUnitsLabel");
					RaisePropertyChanged("CustomUnit");
					RaisePropertyChanged("BuiltInUnit");
					RaisePropertyChanged("IsUsingBuiltInDisplayUnits");
					RaisePropertyChanged("IsUsingCustomDisplayUnits");
				}
			}
		}
	}

	/// <summary>
	/// Converts the bool result of the aggregate converter to a
	/// <see cref="System.Windows.Visibility"/> value: <c>true</c> → Visible, otherwise Collapsed.
	/// </summary>
	internal class BooleanAggregateToVisibilityMultiConverter : BooleanAggregateMultiConverter
	{
		/// <summary>
		/// Delegates to the aggregate converter and treats anything other than a boolean true,
		/// including null, as Collapsed.
		/// </summary>
		public override object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result = base.Convert(values, targetType, parameter, culture);
			return result is bool b && b ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
		}
	}
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor
{
	public class UnitConverter : System.Windows.Data.IValueConverter
	{
        /// <summary>
        /// The nullable backing fields mark "not set". Convert and ConvertBack read these fields,
        /// not the property getters with their defaults.
        /// </summary>
        private UnitType? valueType;
        /// <summary>
		/// The type of the unit value that is passed as value to the Convert and ConvertBack methods.
		/// </summary>
		public UnitType ValueType
		{
			get
            {
                if (!valueType.HasValue)
                    return UnitType.None;

                return valueType.Value;
            }
			set { valueType = value;
			}
		}

        private UnitType? displayType;
		/// <summary>
		/// The type of the unit value that is being displayed. 
		/// If this is not set the value will be converted to the current user unit type.
		/// </summary>
		public UnitType DisplayValueType
		{
			get
            {
                if (!displayType.HasValue)
                    return UnitType.None;

                return displayType.Value;
            }
			set { displayType = value;}
		}

        public UnitType UserDisplayValueType
        {
            get
            {
                UnitType unitType = DisplayValueType;

                // An unset display type falls back to the user's measure unit, which is read again
                // on every get.
                if (unitType == UnitType.None)
                    return MeasureUnitsManager.CurrentUserMeasureUnit;

                return unitType;
            }
            set
            {
                DisplayValueType = value;
            }
        }

        private bool? appendUnitName;

        /// <summary>
		/// Appends the unit type at the end of the string returned by the Convert method.
		/// </summary>
		public bool AppendUnitName
		{
			get
            {
                if (!appendUnitName.HasValue)
                    return true;

                return appendUnitName.Value;
            }
			set { appendUnitName = value; }
		}

        /// <summary>
        /// The manager's rounding mode is copied when the converter is created. Later changes on
        /// MeasureUnitsManager do not affect existing converters.
        /// </summary>
        private RoundingMode typeOfRounding = MeasureUnitsManager.TypeOfRounding;

        /// <summary>
        /// Type of rounding that is used when transforming the value for display purposes.
        /// </summary>
        public RoundingMode TypeOfRounding
        {
            get { return typeOfRounding; }
            set { typeOfRounding = value; }
        }

        private float? roundingPrecisionDecimals;
        /// <summary>
        /// The precision used when rounding the value when converting it for display.
        /// Example: If RoundingPrecisionDecimals is 0.01f, then the value "20.01526f" will be converted to "20.02f".
        /// If RoundingPrecisionDecimals is 0.1f, then the value "20.01526f" will be converted to "20.0f".
        /// </summary>
        public float RoundingPrecisionDecimals
        {
            get
            {
                if (!roundingPrecisionDecimals.HasValue)
                    return 0.01f;

                return roundingPrecisionDecimals.Value;
            }
            set { roundingPrecisionDecimals = value; }
        }

        /// <summary>
        /// Sets a limit on the number of digits after decimal separator when displaying value based on UnitString (e.g. ###.000 in). Care about setting this value as it can be overriden by MeasurementRoundingPrecisionDecimals value and cause for example 30.3767 cm to be displayed as 30.37 cm even when NumDigitsAfterDecimal is 3. Also, this is limited to the number of decimals that the UnitString contains (e.g. If using ###.# only 1 decimal will be displayed).
        /// </summary>
        public int? NumDigitsAfterDecimal { get; set; }

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (value == null)
            {
                return null;
            }

            if (value is string)
            {
                string strValue = ((string)value);

                if (strValue == String.Empty)
                {
                    return null;
                }
            }

            double dValue = 0;

            if (value is decimal)
            {
                dValue = (double)((decimal)System.Convert.ChangeType(value, typeof(decimal)));
            }
            else if (value is int)
            {
                dValue = ((int)System.Convert.ChangeType(value, typeof(int)));
            }
            else if (value is double)
            {
                dValue = ((double)System.Convert.ChangeType(value, typeof(double)));
            }
            else if (value is float)
            {
                dValue = ((float)System.Convert.ChangeType(value, typeof(float)));
            }
            else
            {
                dValue = System.Convert.ToDouble(value, culture);
            }

            // Defaults: the value is in the system unit and is displayed in the user's unit.
            UnitType displayUnitType = MeasureUnitsManager.CurrentUserMeasureUnit;
            UnitType unitType = MeasureUnitsManager.SystemMeasureUnit;

            if (valueType != null)
                unitType = valueType.Value;

            if (displayType != null)
                displayUnitType = displayType.Value;

            // This passes the raw field, so an unset precision reaches MeasureUnitsManager as null
            // rather than the property's 0.01f.
            dValue = MeasureUnitsManager.Convert(unitType, displayUnitType, dValue, roundingPrecisionDecimals);

            // An Object target also gets the formatted display string.
            if (targetType == typeof(String) || targetType == typeof(Object))
            {
                return MeasureUnitsManager.GetUnitDisplayStringDouble(
                    dValue, displayUnitType, AppendUnitName, roundingPrecisionDecimals, TypeOfRounding, NumDigitsAfterDecimal);
            }
            else if (targetType == typeof(Decimal))
            {
                return (decimal)dValue;
            }
            else if (targetType == typeof(Single))
            {
                return (float)dValue;
            }
            else if (targetType == typeof(Double))
            {
                return dValue;
            }
            else if (targetType == typeof(Int32))
            {
                // The int cast truncates toward zero, for example 12.7 becomes 12.
                return (int)dValue;
            }

            // Any other target type yields null.
            return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
            if (value == null)
            {
                return null;
            }
			double dValue = 0;
            // A unit typed in the text takes priority. It stays None here for non-string values,
            // and then the configured or user unit is used.
            UnitType displayUnitType = UnitType.None;

            if (value is string)
			{
                // On a failed parse, whatever Parse wrote to dValue is returned unconverted, as a
                // double, whatever targetType is.
                if (!MeasureUnitsManager.Parse((string)value, out dValue, out displayUnitType))
                    return dValue;
			}
            else if (value is decimal)
            {
                dValue = (double)((decimal)value);
            }
            else if (value is int)
            {
                dValue = (double)((int)value);
            }
            else if (value is float)
            {
                dValue = (double)((float)value);
            }
            else if (value is double)
            {
                dValue = (double)value;
            }

            UnitType unitType = MeasureUnitsManager.SystemMeasureUnit;

            if (valueType != null)
                unitType = valueType.Value;

            if (displayUnitType == UnitType.None)
            {
                if (displayType == null)
                {
                    displayUnitType = MeasureUnitsManager.CurrentUserMeasureUnit;
                }
                else
                {
                    displayUnitType = displayType.Value;
                }
            }

            // The typed value is rounded before converting to twips: millimetres to 1 decimal
            // (25.46 → 25.5) and inches to 2 decimals. Math.Round rounds halves to even.
            if (unitType == UnitType.Twips && displayUnitType == UnitType.Millimeter)
                dValue = Math.Round(dValue, 1);

            if (unitType == UnitType.Twips && displayUnitType == UnitType.Inch)
                dValue = Math.Round(dValue, 2);

            // This goes from the display unit back to the stored unit, with no rounding of its
            // own.
            dValue = MeasureUnitsManager.ConvertWithoutRounding(displayUnitType, unitType, dValue);

            // This checks the ValueType property, so the whole-twip rounding applies only when
            // ValueType was set explicitly to Twips. It does not apply when Twips is only the
            // system unit. Halves round to even, so 1440.5 becomes 1440.
            if (ValueType == UnitType.Twips)
                dValue = Math.Round(dValue, 0);

            if (targetType == typeof(Decimal))
            {
                decimal retDec = new decimal();

                try
                {
                    // A NaN, infinite or out-of-range double makes the decimal cast throw. The
                    // catch then returns 0m.
                    retDec = (Decimal)dValue;
                }
                catch { }

                return retDec;
            }
            else if (targetType == typeof(Single))
            {
                return (float)dValue;
            }
            else if (targetType == typeof(Double))
            {
                return dValue;
            }
            else if (targetType == typeof(Int32))
            {
                return (int)dValue;
            }

			// Unrecognized target types receive the double.
			return dValue;
		}

		#endregion
	}
}

using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
	/// <summary>
	/// Converts a value to a boolean, depending on whether it is equal to the parameter.
	/// </summary>
	internal class EqualityConverter : IValueConverter
	{
		/// <summary>
		/// Shared instance for bindings that reference the converter statically.
		/// </summary>
		public static readonly IValueConverter Instance = new EqualityConverter();

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			parameter != null ? parameter.Equals(value) : false;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Radio button pattern: only a checked box writes the parameter back; unchecking
			// leaves the source untouched.
			if (value is bool isChecked && isChecked)
			{
				return parameter;
			}
			else
			{
				return Binding.DoNothing;
			}
		}
	}

	/// <summary>
	/// Aggregate-compatible converter: converts a value to
	/// <see cref="System.Windows.Visibility.Visible"/> if it is equal to the parameter passed in ConverterParameter,
	/// or <see cref="System.Windows.Visibility.Collapsed"/> otherwise.
	/// </summary>
	internal class EqualityToVisibilityConverter : BooleanToVisibilityConverter
	{
		public override object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			bool equal = parameter != null && parameter.Equals(value);
			return base.Convert(equal, targetType, parameter, culture);
		}
	}
}

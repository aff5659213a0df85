using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
	/// <summary>
	/// A null parameter gives false rather than true.
	/// </summary>
	internal class InequalityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			parameter != null ? !parameter.Equals(value) : false;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			Binding.DoNothing;
	}

	/// <summary>
	/// Aggregate-compatible converter: converts a value to
	/// <see cref="System.Windows.Visibility.Visible"/> if it is not equal to the parameter passed in ConverterParameter,
	/// or <see cref="System.Windows.Visibility.Collapsed"/> otherwise.
	/// </summary>
	internal class InequalityToVisibilityConverter : BooleanToVisibilityConverter
	{
		public override object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			// A null value counts as not unequal and stays collapsed, and equality is tested from
			// the value's side, unlike InequalityConverter.
			bool notEqual = value != null && !value.Equals(parameter);
			return base.Convert(notEqual, targetType, parameter, culture);
		}
	}
}

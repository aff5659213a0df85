using System;
using System.Globalization;
using System.Windows.Data;

namespace MiraLor.Utils.ValueConverters
{
	/// <summary>
	/// Converts a value to a boolean, depending on whether it is contained in the collection passed as array.
	/// </summary>
	internal class ContainsConverter : IValueConverter
	{
		/// <summary>
		/// A null or non-array parameter is treated as an empty collection, so the result is false.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			Array.IndexOf(parameter as Array ?? Array.Empty<object>(), value) != -1;

		/// <summary>
		/// Converting back yields the array's first element, or null when the parameter is not an
		/// array.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
			(parameter as Array)?.GetValue(0);
	}

	/// <summary>
	/// Aggregate-compatible converter: converts a value to
	/// <see cref="System.Windows.Visibility.Visible"/> if it is contained in the array passed as parameter,
	/// or <see cref="System.Windows.Visibility.Collapsed"/> otherwise.
	/// </summary>
	internal class ContainsToVisibilityConverter : BooleanToVisibilityConverter
	{
		public override object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			// Same membership test as ContainsConverter, then passed through the base visibility
			// conversion.
			bool contained = Array.IndexOf(parameter as Array ?? Array.Empty<object>(), value) != -1;
			return base.Convert(contained, targetType, parameter, culture);
		}
	}
}

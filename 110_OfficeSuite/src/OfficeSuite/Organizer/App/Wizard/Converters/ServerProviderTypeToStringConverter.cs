/*
 * Rejects reverse conversion with NotSupportedException, so any binding that uses this converter
 * must be one-way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.App.Wizard.Converters
{
	public partial class ServerProviderTypeToStringConverter : IValueConverter
	{
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}

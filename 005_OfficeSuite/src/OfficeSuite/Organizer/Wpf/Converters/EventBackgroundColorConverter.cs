/*
 * Multi-value converter that turns an event's color string and active flag into a background
 * brush: the full color when active, a lightened shade otherwise, with stronger tints for
 * out-of-office events.
 */
namespace OfficeSuite.Organizer.Wpf.Converters
{
	using System;
	using System.Globalization;
	using System.Windows.Data;
	using System.Windows.Media;
	using OfficeSuite.Organizer.Core.Colors;
	using OfficeSuite.Organizer.Wpf.Colors;

	public class EventBackgroundColorConverter : IMultiValueConverter
	{
		public bool OutOfOffice { get; set; }

		public object Convert(object[] values,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			// Expects the color string first and the active flag second; fewer values or other
			// types yield null.
			if (values.Length < 2 || !(values[1] is bool) || !(values[0] is string))
			{
				return null;
			}

			var color = values[0].ToString();
			var isActive = (bool)values[1];
			// A parameter whose text is "true" in any letter case selects the highlight shade; a
			// null parameter gives false.
			var isHighlight = parameter?.ToString().ToLower() == "true";

			var solidColorBrush = new SolidColorBrush();

			Color realColor = AppealingColors.HasColor(color)
				? color.ToARGBColor()
				: color.ToTrueColor();

			if (!isActive)
			{
				Color lighterBackground = realColor.ToLighterColor(0.7f);
				Color lightBackground = realColor.ToLighterColor(0.9f);

				// Example: an inactive, highlighted event gets factor 0.7 normally and 0.45 when
				// OutOfOffice is set.
				if (OutOfOffice)
				{
					lighterBackground = realColor.ToLighterColor(0.45f);
					lightBackground = realColor.ToLighterColor(0.7f);
				}

				solidColorBrush.Color = isHighlight ? lighterBackground : lightBackground;
			}
			else
			{
				solidColorBrush.Color = realColor;
			}

			return solidColorBrush;
		}

		public object[] ConvertBack(object value,
			Type[] targetTypes,
			object parameter,
			CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}

/*
 * Returns true only when the first two bound values are the same MainLayoutType and the third
 * bound value is true.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Converters
{
	public class ThreadsApplicationLayoutTypeEqualityConverter : IMultiValueConverter
	{
		
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// The cast is lazy, so a non-layout value throws on the next line; null values give
			// false.
			IEnumerable<MainLayoutType> layouts = values?.Take(2).Cast<MainLayoutType>();
			
			bool isConditionTrue = layouts?.All(v => v == layouts.First()) == true;

			if (isConditionTrue)
			{
				// Read only after the layouts match, so a third value is needed only then.
				isConditionTrue &= (bool)values[2];
			}

			return isConditionTrue;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new Exception("Can't convert back");
		}
	}
}

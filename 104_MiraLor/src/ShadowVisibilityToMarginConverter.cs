/*
 * Maps a boolean to a margin: true gives the "DialogShadowMargin" resource found through
 * EldaNix.Current, false gives a zero thickness.
 */
using System;
using System.Windows;
using System.Globalization;
using MiraLor.Utils.ValueConverters;

namespace MiraLor
{
	public class ShadowVisibilityToMarginConverter : BaseValueConverter
	{
		public override object Convert(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			if ((bool) value)
			{
				return (Thickness)EldaNix.Current.FindResource("DialogShadowMargin");
			}
			else
			{
				return new Thickness(0);
			}
		}
	}
}

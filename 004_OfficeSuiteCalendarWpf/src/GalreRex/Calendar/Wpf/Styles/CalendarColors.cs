/*
 * Hands out twenty fixed brushes, built from the hex colors in CalendarColorsHex, one after
 * another through NextColor. The static constructor reads the twenty properties once into an
 * array. NextColor wraps, reads and advances the next-index kept on CalendarColorsHex, and records
 * the chosen index as current there. CurrentColor and HasColor pass straight through to
 * CalendarColorsHex, so the rotation state lives in that class and is shared with any other code
 * using it.
 */
using GalreRex.Calendar.Core.Helpers;
using GalreRex.Calendar.Wpf.Extensions;
using System.Windows.Media;

namespace GalreRex.Calendar.Wpf.Styles
{
	public static class CalendarColors
	{
		/// <summary>
		/// Each read calls ToSolidColorBrush again; NextColor returns the brushes captured when the
		/// static constructor read these properties instead.
		/// </summary>
		public static SolidColorBrush Color1Brush => CalendarColorsHex.Color1.ToSolidColorBrush();
		public static SolidColorBrush Color2Brush => CalendarColorsHex.Color2.ToSolidColorBrush();
		public static SolidColorBrush Color3Brush => CalendarColorsHex.Color3.ToSolidColorBrush();
		public static SolidColorBrush Color4Brush => CalendarColorsHex.Color4.ToSolidColorBrush();
		public static SolidColorBrush Color5Brush => CalendarColorsHex.Color5.ToSolidColorBrush();
		public static SolidColorBrush Color6Brush => CalendarColorsHex.Color6.ToSolidColorBrush();
		public static SolidColorBrush Color7Brush => CalendarColorsHex.Color7.ToSolidColorBrush();
		public static SolidColorBrush Color8Brush => CalendarColorsHex.Color8.ToSolidColorBrush();
		public static SolidColorBrush Color9Brush => CalendarColorsHex.Color9.ToSolidColorBrush();
		public static SolidColorBrush Color10Brush => CalendarColorsHex.Color10.ToSolidColorBrush();
		public static SolidColorBrush Color11Brush => CalendarColorsHex.Color11.ToSolidColorBrush();
		public static SolidColorBrush Color12Brush => CalendarColorsHex.Color12.ToSolidColorBrush();
		public static SolidColorBrush Color13Brush => CalendarColorsHex.Color13.ToSolidColorBrush();
		public static SolidColorBrush Color14Brush => CalendarColorsHex.Color14.ToSolidColorBrush();
		public static SolidColorBrush Color15Brush => CalendarColorsHex.Color15.ToSolidColorBrush();
		public static SolidColorBrush Color16Brush => CalendarColorsHex.Color16.ToSolidColorBrush();
		public static SolidColorBrush Color17Brush => CalendarColorsHex.Color17.ToSolidColorBrush();
		public static SolidColorBrush Color18Brush => CalendarColorsHex.Color18.ToSolidColorBrush();
		public static SolidColorBrush Color19Brush => CalendarColorsHex.Color19.ToSolidColorBrush();
		public static SolidColorBrush Color20Brush => CalendarColorsHex.Color20.ToSolidColorBrush();
		public static SolidColorBrush NextColor
		{
			get
			{
				// Wrapping before the read keeps the index inside the array. Example: after index
				// 19 is handed out the index is 20, so the next read takes 20 % 20 = 0, which is
				// Color1.
				CalendarColorsHex.NextColorIndex %= brushes.Length;
				var currentBrush = brushes[CalendarColorsHex.NextColorIndex];
				CalendarColorsHex.CurrentColorIndex = CalendarColorsHex.NextColorIndex;

				// The index is advanced after use and only wrapped on the next read, so between
				// reads it can sit one past the last slot.
				CalendarColorsHex.NextColorIndex++;

				return currentBrush;
			}
		}
		public static string CurrentColor
		{
			get
			{
				return CalendarColorsHex.CurrentColorHex;
			}
		}

		private static SolidColorBrush[] brushes;

		public static bool HasColor(string hex)
		{
			return CalendarColorsHex.HasColor(hex);
		}

		static CalendarColors()
		{
			brushes = new SolidColorBrush[]
			{
				Color1Brush,
				Color2Brush,
				Color3Brush,
				Color4Brush,
				Color5Brush,
				Color6Brush,
				Color7Brush,
				Color8Brush,
				Color9Brush,
				Color10Brush,
				Color11Brush,
				Color12Brush,
				Color13Brush,
				Color14Brush,
				Color15Brush,
				Color16Brush,
				Color17Brush,
				Color18Brush,
				Color19Brush,
				Color20Brush,
			};
		}
	}
}

using System;
using System.Windows;
using QuareFen;

namespace OfficeSuite.Framework;

/// <summary>
/// Provide utilities for layouting WPF elements.
/// </summary>
public class LayoutUtil
{
	/// <summary>
	/// Rounds a value up or down to the nearest pixel (or nearest device independent pixel in WPF).
	/// </summary>
	/// <param name="value">The value to round.</param>
	/// <param name="dpiScale">The DPI scale factor.</param>
	/// <returns>The rounded value.</returns>
	public static double RoundLayoutValue(double value, double dpiScale)
	{
		double newValue;

		// This snaps the value to whole device pixels. For example, 10.3 at scale 1.5 gives 15.45,
		// which rounds to 15 and returns 10.0.
		if (!DoubleUtil.AreClose(dpiScale, 1.0))
		{
			// If DPI is not 100% (1.0 scale factor), round to pixels using the current UI scale factor.
			newValue = Math.Round(value * dpiScale) / dpiScale;

			// If rounding produces a value unacceptable to layout, just return the original value.
			if (DoubleUtil.IsNaN(newValue) ||
				double.IsInfinity(newValue) ||
				DoubleUtil.AreClose(newValue, double.MaxValue))
			{
				// A scale of 0 gives 0/0, which is NaN, so the value comes back unrounded.
				newValue = value;
			}
		}
		else
		{
			// At scale 1.0 a device-independent pixel is one device pixel. Math.Round rounds
			// halves to even, so 2.5 gives 2 and 3.5 gives 4.
			newValue = Math.Round(value);
		}

		return newValue;
	}

	/// <summary>
	/// Rounds a value up or down to the nearest pixel (or nearest device independent pixel in WPF).
	/// </summary>
	/// <param name="size">The value to round.</param>
	/// <param name="dpiScale">The DPI scale factor.</param>
	/// <returns>The rounded value.</returns>
	public static Size RoundLayoutSize(Size size, double dpiScale) =>
		new(
			RoundLayoutValue(size.Width, dpiScale),
			RoundLayoutValue(size.Height, dpiScale));

	/// <summary>
	/// Rounds a value up or down to the nearest pixel (or nearest device independent pixel in WPF).
	/// </summary>
	/// <param name="rect">The value to round.</param>
	/// <param name="dpiScaleX">The DPI scale factor for x-axis.</param>
	/// <param name="dpiScaleY">The DPI scale factor for y-axis.</param>
	/// <returns>The rounded value.</returns>
	public static Rect RoundLayoutRect(Rect rect, double dpiScaleX, double dpiScaleY) =>
		new(
			RoundLayoutValue(rect.X, dpiScaleX),
			RoundLayoutValue(rect.Y, dpiScaleY),
			RoundLayoutValue(rect.Width, dpiScaleX),
			RoundLayoutValue(rect.Height, dpiScaleY));
}

/*
 * Blending arithmetic for a colour with alpha a drawn over an opaque background colour.
 */
using System;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal static class ColorUtils
	{
		/// <summary>
		/// Inverse of GetRGBWithSameColor: finds the colour that, drawn at alpha a over the
		/// background, shows as (r, g, b). Alpha 0 returns the input unchanged. Results are clamped
		/// to 0–255. Example: r 100, bgR 200, a 128 gives 1, and blending 1 back gives about 100.
		/// </summary>
		public static (byte R, byte G, byte B) GetARGBWithSameColor(byte r, byte g, byte b, byte a, byte bgR, byte bgG, byte bgB)
		{
			double factor = a == 0 ? 0.0 : (255 - a) / (double)a;
			byte resultR = (byte)Math.Round(Math.Min(255.0, Math.Max(0.0, r - ((bgR - r) * factor))));
			byte resultG = (byte)Math.Round(Math.Min(255.0, Math.Max(0.0, g - ((bgG - g) * factor))));
			byte resultB = (byte)Math.Round(Math.Min(255.0, Math.Max(0.0, b - ((bgB - b) * factor))));
			return (resultR, resultG, resultB);
		}

		/// <summary>
		/// Standard over-compositing; for example, r 255 at a 128 over bgR 0 gives 128.
		/// </summary>
		public static (byte R, byte G, byte B) GetRGBWithSameColor(byte r, byte g, byte b, byte a, byte bgR, byte bgG, byte bgB)
		{
			byte resultR = (byte)Math.Round((a * r + (255 - a) * bgR) / 255.0);
			byte resultG = (byte)Math.Round((a * g + (255 - a) * bgG) / 255.0);
			byte resultB = (byte)Math.Round((a * b + (255 - a) * bgB) / 255.0);
			return (resultR, resultG, resultB);
		}
	}
}

using System;

namespace OfficeSuite.Calendar.Core.Extensions;

/// <summary>
/// Normalises nine-character colour strings with alpha to the seven-character "#RRGGBB" form.
/// </summary>
public static class CoreColorExtensions
{
	/// <summary>
	/// True when the last two characters are "ff", so "#112233ff" and "#ff2233ff" both match.
	/// </summary>
	public static bool IsRGBAColor(this string hex)
	{
		return hex.Length == 9 && hex.EndsWith("ff", StringComparison.OrdinalIgnoreCase);
	}

	public static bool IsARGBColor(this string hex)
	{
		return hex.Length == 9 && hex.IndexOf("#ff", StringComparison.OrdinalIgnoreCase) == 0;
	}

	public static string ToRGBFromARGBHex(this string hex)
	{
		return "#" + hex.Substring(3, 6);
	}

	public static string ToRGBFromRGBAHex(this string hex)
	{
		return hex.Substring(0, 7);
	}

	/// <summary>
	/// Seven-character input and unrecognised formats are returned unchanged; RGBA is tested before
	/// ARGB.
	/// </summary>
	public static string ToRGBColor(this string hex)
	{
		if (hex == null) return null;

		if (hex?.Length == 7) return hex; // already in RGB

		if (IsRGBAColor(hex))
		{
			return ToRGBFromRGBAHex(hex);
		}

		if (IsARGBColor(hex))
		{
			return ToRGBFromARGBHex(hex);
		}

		return hex;
	}
}

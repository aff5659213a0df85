/*
 * Reads the paper size code of the user's default locale through GetLocaleInfoEx, and returns 0
 * when the value cannot be read or parsed.
 */
using System;
using System.Globalization;
using Windows.Win32;

namespace QuareFen.Windows;

public static class LocaleInfoEx
{
	private const uint LOCALE_IPAPERSIZE = 0x100A;

	public static uint GetPaperSize()
	{
		Span<char> buffer = stackalloc char[8];
		var length = PInvoke.GetLocaleInfoEx(null, LOCALE_IPAPERSIZE, buffer);
		// The returned length counts the terminating null, so a length of 3 parses only the first
		// two characters.
		if (length > 1 && uint.TryParse(buffer[..(length - 1)].ToString(), NumberStyles.None, CultureInfo.InvariantCulture, out var result))
		{
			return result;
		}

		return 0;
	}
}

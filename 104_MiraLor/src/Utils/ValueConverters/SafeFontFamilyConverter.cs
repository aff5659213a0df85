/*
 * Turns a font name, or a FontFamily, into a FontFamily that has a usable glyph typeface, caching
 * the result per name and falling back to Segoe UI.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Media;

namespace MiraLor.Utils.ValueConverters;

public class SafeFontFamilyConverter : BaseValueConverter
{
    private static readonly FontFamily Fallback = new FontFamily("Segoe UI");
    private static readonly ConcurrentDictionary<string, FontFamily> Cache = new ConcurrentDictionary<string, FontFamily>();

    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        var name = value as string ?? (value as FontFamily)?.Source;
        if (string.IsNullOrEmpty(name)) return Fallback;

        // The cache holds fallbacks too, so a font that failed once is not tried again, even if it
        // is installed later in this process.
        return Cache.GetOrAdd(name, Resolve);
    }

    private static FontFamily Resolve(string name)
    {
        try
        {
            var ff = new FontFamily(name);
            // A family counts only if its normal style, weight and stretch give a glyph typeface;
            // an exception from the constructor also leads to the fallback.
            if (new Typeface(ff, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal)
                .TryGetGlyphTypeface(out _))
                return ff;
        }
        catch { }

        return Fallback;
    }
}

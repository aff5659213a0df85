/*
 * Holds a fixed palette of 20 ARGB hex color strings and one shared index into it. Callers read
 * the current color, step to the next one in a wrap-around cycle, or test whether a hex string is
 * in the palette.
 */
using System;
using System.Linq;
using System.Collections.Generic;
namespace OfficeSuite.Organizer.Core.Colors;

public static class AppealingColors
{
    static AppealingColors()
    {
        ColorSet =
        [
            "#ff8c5c4c",
            "#ff982610",
            // R E D
            "#ffF21400",
            "#ffFF7534",
            // O R A N G E
            "#ffFF8F00",
            "#ff017A23",
            // G R E E N
            "#ff0FA865",
            "#ff45C000",
            "#ff8EC73D",
            "#ffFFC700",
            // B L U E
            "#ff2A48A0",
            "#ff70C0C6",
            "#ff31A4AF",
            "#ff4787E8",
            "#ffBB9BFF",
            "#ff748C90",
            "#ffA8A8A8",
            // P I N K
            "#ffF692B4",
            "#ffCE74E7",
            "#ffAF6ACB",
        ];
    }

    public static int CurrentColorIndex { get; private set; }

    public static IReadOnlyList<string> ColorSet { get; }

    public static string CurrentColor => ColorSet[CurrentColorIndex];

    /// <summary>
    /// Each read advances the shared index before returning, so the first read from a fresh start
    /// yields the second entry, not the first.
    /// </summary>
    public static string NextColor
    {
        get
        {
            CurrentColorIndex++;
            // Wraps around at the end: index 19 becomes 20, then 20 % 20 = 0.
            CurrentColorIndex %= ColorSet.Count;
            return ColorSet[CurrentColorIndex];
        }
    }

    public static bool HasColor(string hex)
    {
        // Comparison ignores case, so "#FF8C5C4C" matches "#ff8c5c4c".
        return ColorSet.Contains(hex, StringComparer.OrdinalIgnoreCase);
    }
}

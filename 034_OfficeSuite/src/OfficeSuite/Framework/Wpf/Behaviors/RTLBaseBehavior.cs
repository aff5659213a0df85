using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Framework.Wpf.Behaviors;

/// <summary>
/// Base for the <see cref="RTLTextBoxBehavior"/>.
///
/// See <see href="http://unicode.org/reports/tr9/#Table_Bidirectional_Character_Types"/> for more details.
/// </summary>
public abstract class RTLBaseBehavior
{
    /// <summary>
    /// Sorted ascending as inclusive [start, end] pairs of UTF-32 code points. Even indexes are
    /// starts and odd indexes are ends. A single code point is stored as a pair like 1470, 1470.
    /// The order must stay sorted for BinarySearch.
    /// </summary>
    private static int[] g_RTLranges = new int[]
            {
                1470, 1470, 1472, 1472, 1475, 1475, 1478, 1478,
                1488, 1514, 1520, 1524, 1544, 1544, 1547, 1547,
                1549, 1549, 1563, 1563, 1566, 1610, 1645, 1647,
                1649, 1749, 1765, 1766, 1774, 1775, 1786, 1805,
                1808, 1808, 1810, 1839, 1869, 1957, 1969, 1969,
                1984, 2026, 2036, 2037, 2042, 2042, 2048, 2069,
                2074, 2074, 2084, 2084, 2088, 2088, 2096, 2110,
                2112, 2136, 2142, 2142, 8207, 8207, 64285, 64285,
                64287, 64296, 64298, 64310, 64312, 64316, 64318, 64318,
                64320, 64321, 64323, 64324, 64326, 64449, 64467, 64829,
                64848, 64911, 64914, 64967, 65008, 65020, 65136, 65140,
                65142, 65276, 67584, 67589, 67592, 67592, 67594, 67637,
                67639, 67640, 67644, 67644, 67647, 67669, 67671, 67679,
                67840, 67867, 67872, 67897, 67903, 67903, 68096, 68096,
                68112, 68115, 68117, 68119, 68121, 68147, 68160, 68167,
                68176, 68184, 68192, 68223, 68352, 68405, 68416, 68437,
                68440, 68466, 68472, 68479
            };

    /// <summary>
    /// Determines whether the first letter of the given text is RTL.
    ///
    /// Characters with bidi type 'r' or 'al'.
    /// <see href="http://unicode.org/roadmaps/bmp/">List of Unicode blocks.</see>
    /// <see href="http://www.unicode.org/charts/">Character Code Charts</see>
    /// </summary>
    /// <param name="text">The text to parse.</param>
    /// <param name="index">Search starting index. Defaults to the first character.</param>
    /// <returns>True if the first letter is RTL, false otherwise.</returns>
    public static bool StartsWithRTL(string text, int index = 0)
    {
        // Any exception, for example ConvertToUtf32 on a lone surrogate, gives false instead of
        // propagating to text-change handlers.
        try
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // This also ends the recursion when the text has no letters. For example, "123"
            // returns false once index reaches 3.
            if (index >= text.Length)
            {
                return false;
            }

            // Code points above U+FFFF are read from their surrogate pair, which is why the step
            // below can be 2.
            var wch = char.ConvertToUtf32(text, index);

            // there are characters in string that are no letters (like numbers set at the beginning)
            if (!char.IsLetter(text, index))
            {
                var charStep = 1;
                if (char.IsSurrogatePair(text, index))
                {
                    charStep = 2;
                }

                // Leading non-letters such as digits, spaces or punctuation are skipped. The first
                // letter alone decides the direction.
                return StartsWithRTL(text, index + charStep);
            }                

            // An exact hit means wch equals a range start or end, which is inside a range.
            var idx = System.Array.BinarySearch(g_RTLranges, wch);
            if (0 <= idx)
            {
                return true;
            }

            idx = ~idx;
            // The complement is the insertion index. An odd index means wch falls after a start
            // and before its end. Example: 1500 inserts at 9, between 1488 at 8 and 1514 at 9.
            // Index 9 is odd and 1488 < 1500, so the result is true.
            return idx % 2 != 0 && g_RTLranges[idx - 1] < wch;
        }
        catch (System.Exception)
        {
            return false;
        }
    }
}

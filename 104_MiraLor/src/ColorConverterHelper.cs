using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace MiraLor
{
    /// <summary>
    /// Converts colours to and from the forms they are stored in: one ARGB integer a colour
    /// (alpha in the high byte), and a web name ("#1F497D" or a named colour) in the theme sets file.
    /// </summary>
    public static class ColorConverterHelper
    {
        public static int ColorToInt(Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        public static Color ColorFromInt(uint argb)
        {
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        public static List<Color> ColorsFromInt(IEnumerable<uint> colors)
        {
            return colors.Select(ColorFromInt).ToList();
        }

        public static Color MediaColorFromWebName(string webName)
        {
            return (Color)ColorConverter.ConvertFromString(webName);
        }
    }
}

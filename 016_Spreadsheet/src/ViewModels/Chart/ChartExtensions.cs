/*
 * Converts a DocumentLibrary color to a WPF media color, casting each channel to a byte.
 */
using System.Windows.Media;

namespace Spreadsheet.ViewModels.Chart
{
    public static class ChartExtensions
    {
        public static Color AsMediaColor(this DocumentLibrary.Color color)
        {
            return Color.FromArgb((byte)color.getAlpha(),
                (byte)color.getRed(),
                (byte)color.getGreen(),
                (byte)color.getBlue());
        }
    }
}

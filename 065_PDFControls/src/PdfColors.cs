using System.Windows;
using System.Windows.Media;

namespace PDF.Controls
{

    /// <summary>
    /// Shared colour settings for the viewer; the values are static fields, so a change applies to
    /// every view at once.
    /// </summary>
    public class PdfColors
    {
        public PdfColors()
        {
        }

        /// <summary>
        /// Color of the border of the current text selection.
        /// By default see <see cref="SystemColors.HighlightColor"/>.
        /// </summary>
        public static Color SelectionBorderColor = SystemColors.HighlightColor;

        /// <summary>
        /// Color of the current text selection.
        /// By default is <see cref="SystemColors.HighlightColor"/> colors with pacity 64
        /// </summary>
        public static Color SelectionColor = Color.FromArgb(64, SystemColors.HighlightColor.R, SystemColors.HighlightColor.G, SystemColors.HighlightColor.B);

        /// <summary>
        /// Color of the search results.
        /// By default <see cref="Colors.Yellow"/> colors with pacity 128.
        /// </summary>
        public static Color SearchResultColor = Color.FromArgb(128, 255, 255, 0);

        /// <summary>
        /// When using <see cref="PagePresentationView.Highlight(Page.Widget)"/>,  the color by which the rectangles are filled.
        /// By default <see cref="Colors.Blue"/> colors with pacity 51.
        /// </summary>
        public static Color WidgetHighlight = Color.FromArgb(0x33, 0x53, 0x6D, 0xFE);

        /// <summary>
        /// Color of the text selection when it is inactive.
        /// By default <see cref="Colors.Gray"/> colors with pacity 80.
        /// </summary>
        public static Color InactiveSelectionColor = Color.FromArgb(0x80, 128, 128, 128);
    }
}
